/*
 * Loads localized bitmaps from a resource assembly in a subfolder of the entry assembly's folder,
 * named after the current UI language. When that file is missing it falls back to the en
 * subfolder. Every image property loads the assembly again through ResAssembly and reads a named
 * manifest resource. It returns a new Bitmap, or null when the resource is not there.
 */
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Globalization;

namespace RaltaLia.Instruments.LVAnalogOutput.Resources.Translation
{
    class Images
    {
        #region Variables
        private static string res = "\\LVAnalogOutput.ExternalRes.dll";
        /// <summary>
        /// Ends with a backslash and res starts with one, so ResPath joins folder, language code
        /// and file; with a French UI it gives &lt;exe
        /// folder&gt;\fr\LVAnalogOutput.ExternalRes.dll.
        /// </summary>
        private static string entryAssemblyFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\";
        #endregion

        #region Helper Methods
        internal static string Culture
        {
            // The two-letter ISO code of the UI culture, so regional variants such as fr-CA and
            // fr-FR share one folder.
            get { return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }
        internal static string ResPath
        {
            get
            {

                return entryAssemblyFolder + Culture + res;
            }
        }
        internal static Assembly ResAssembly
        {
            get
            {
                Assembly assb;
                try
                {
                    assb = System.Reflection.Assembly.LoadFrom(ResPath);
                }
                catch (FileNotFoundException exAssembly)
                {
                    // Only a missing file triggers this fallback; any other load error propagates,
                    // and if the en copy is also missing its FileNotFoundException leaves the
                    // getter. The first failure is only traced.
                    assb = System.Reflection.Assembly.LoadFrom(entryAssemblyFolder + "en\\" + res);
                    Trace.WriteLine("LVAnalogOutputImageRes: " + exAssembly.ToString());
                }
                return assb;
            }
        }
        #endregion

        #region Localized Image Members
        #region Command_Button
        internal static Bitmap Command_Button
        {
            get
            {
                // Resource names are plain file names and must match the embedded names exactly;
                // the stream is left open because GDI+ reads from it for the bitmap's lifetime,
                // and each call hands the caller a new Bitmap to dispose.
                Stream thestream = ResAssembly.GetManifestResourceStream("Command_Button.jpg");
                if (thestream != null)
                    return (Bitmap)Image.FromStream(thestream);
                else
                    return null;
            }
        }
        #endregion
        #region WaveForm_Sine
        internal static Bitmap WaveForm_Sine
        {
            get
            {
                Stream thestream = ResAssembly.GetManifestResourceStream("WaveForm_Sine.jpg");
                if (thestream != null)
                    return (Bitmap)Image.FromStream(thestream);
                else
                    return null;
            }
        }
        #endregion
        #region WaveForm_Square
        internal static Bitmap WaveForm_Square
        {
            get
            {
                Stream thestream = ResAssembly.GetManifestResourceStream("WaveForm_Square.jpg");
                if (thestream != null)
                    return (Bitmap)Image.FromStream(thestream);
                else
                    return null;
            }
        }
        #endregion
        #region WaveForm_Triangle
        internal static Bitmap WaveForm_Triangle
        {
            get
            {
                Stream thestream = ResAssembly.GetManifestResourceStream("WaveForm_Triangle.jpg");
                if (thestream != null)
                    return (Bitmap)Image.FromStream(thestream);
                else
                    return null;
            }
        }
        #endregion
        #region WaveForm_SawTooth
        internal static Bitmap WaveForm_SawTooth
        {
            get
            {
                Stream thestream = ResAssembly.GetManifestResourceStream("WaveForm_SawTooth.jpg");
                if (thestream != null)
                    return (Bitmap)Image.FromStream(thestream);
                else
                    return null;
            }
        }
        #endregion
        #endregion
    }
}
