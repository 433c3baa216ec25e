// Stand-in for the maker's localization library (RaltaLia.Localization), written from its callers:
// a language change sets the UI culture, then re-translates each registered container.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using RaltaLia.Windows.Forms;

namespace RaltaLia.Localization
{
    /// <summary>A form whose controls the language change translates.</summary>
    public interface ITranslatableContainer
    {
        ResourceManager GetRessMgr();
        void OnTranslate(object sender, EventArgs e);
    }

    public static class LVLanguage
    {
        /// <summary>Each translatable container, with the provider that names its controls' keys.</summary>
        public static Hashtable LanguagePropertyProviderHashtable { get; private set; }

        public static void InitializeResourceManager()
        {
            LanguagePropertyProviderHashtable = Hashtable.Synchronized(new Hashtable());
        }

        public static void SetLanguage(string language)
        {
            // For the whole application: a call marshalled onto the UI thread may run under the
            // caller's culture, which is restored after it.
            CultureInfo culture = CultureInfo.GetCultureInfo(language);
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            foreach (DictionaryEntry entry in new Hashtable(LanguagePropertyProviderHashtable))
            {
                ITranslatableContainer container = (ITranslatableContainer)entry.Key;
                ResourceManager resources = container.GetRessMgr();
                foreach (DictionaryEntry id in ((LVLanguagePropertyProvider)entry.Value).TranslationIDs)
                {
                    string text = resources.GetString((string)id.Value);
                    if (text != null)
                        LVThreadSafe.SetProperty((Control)id.Key, "Text", text);
                }
                container.OnTranslate(null, EventArgs.Empty);
            }
        }

        /// <summary>The resources of the assembly's Resources.Translation.Strings class.</summary>
        public static ResourceManager GetTranslateResManager(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.FullName.EndsWith(".Resources.Translation.Strings"))
                    return LVThreadSafe.GetResourceManager(type);
            }
            return null;
        }
    }
}
