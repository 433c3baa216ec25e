// Stand-in for the maker's Windows Forms library (RaltaLia.Windows.Forms), written from its
// callers; the knob is in LVKnobBtn.cs.
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace RaltaLia.Windows.Forms
{
    /// <summary>Names the resource key that translates each control's Text.</summary>
    public class LVLanguagePropertyProvider : Component
    {
        private readonly Hashtable translationIDs = new Hashtable();

        public LVLanguagePropertyProvider(IContainer container)
        {
            container.Add(this);
        }

        public void SetTranslationID(Control control, string id)
        {
            translationIDs[control] = id;
        }

        /// <summary>Control to resource key.</summary>
        public Hashtable TranslationIDs { get { return translationIDs; } }
    }

    /// <summary>Sets control properties on the control's own thread.</summary>
    public static class LVThreadSafe
    {
        public static void SetProperty(Control control, string property, object value)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new Action<Control, string, object>(SetProperty), control, property, value);
                return;
            }
            control.GetType().GetProperty(property).SetValue(control, value, null);
        }

        public static void SetPropertyFromResKey(Control control, Type resx, string key, string property, object[] args)
        {
            string text = GetResourceManager(resx).GetString(key);
            SetProperty(control, property, args == null ? text : string.Format(text, args));
        }

        /// <summary>The static ResourceManager of a resource class, public or internal.</summary>
        public static ResourceManager GetResourceManager(Type resx)
        {
            PropertyInfo manager = resx.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (ResourceManager)manager.GetValue(null, null);
        }
    }

    public class LVGroupBox : GroupBox
    {
    }

    /// <summary>A label that draws its text even where the font is taller than the label.</summary>
    public class LVLabel : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.NoClipping | TextFormatFlags.NoPadding;
            string align = TextAlign.ToString();
            if (align.EndsWith("Center"))
                flags |= TextFormatFlags.HorizontalCenter;
            else if (align.EndsWith("Right"))
                flags |= TextFormatFlags.Right;
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);
        }
    }

    /// <summary>A picture box; the maker's draws its image smoothed.</summary>
    public class LVSmoothImage : PictureBox
    {
    }
}
