/*
 * Copies an analog-output configuration between a serializable record and the settings object held
 * by the application's main form, in either direction. The constructor overload picks the
 * direction: passing the record by ref reads the settings into it, while passing it by value
 * writes it into the settings. The new helper object is then dropped. Both directions lock the
 * settings object so a read and a write do not interleave, and both also carry the form's location
 * and size.
 */
using RaltaLia;
using RaltaLia.Instruments;
using RaltaLia.Instruments.LVAnalogOutput;
using RaltaLia.LVDacEms.LVEmsCommon;
using LVEmsAnalogOutput = RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;
using System.Windows.Forms;
using System.Drawing;
using RaltaLia.Settings;

namespace RaltaLia.Instruments.LVAnalogOutput
{
    public class LVAnalogOutputHelper
    {
        /// <summary>
        /// The ref overload fills the caller's record; ref lets the writes reach the caller's own
        /// variable even if the record type is a value type.
        /// </summary>
        public LVAnalogOutputHelper(ref LVAnalogOutputSerializable analogOutputSerialize)
        {
            AssignSettingsToValues(ref analogOutputSerialize);
        }
        /// <summary>
        /// The by-value overload applies the record; when called off the UI thread the work is only
        /// queued, so it may not be done when the constructor returns.
        /// </summary>
        public LVAnalogOutputHelper(LVAnalogOutputSerializable analogOutputDeserialize)
        {
            AssignValuesToSettings(analogOutputDeserialize);
        }

        /// <summary>
        /// Matches the signature of AssignValuesToSettings so the method can queue itself on the
        /// form's thread through BeginInvoke.
        /// </summary>
        private delegate void MethodInvoker_AssignValuesToSettings(LVAnalogOutputSerializable analogOutputDeserialize);
        public void AssignValuesToSettings(LVAnalogOutputSerializable analogOutputDeserialize)
        {
            LVAnalogOutputModuleForm moduleForm = (LVAnalogOutputModuleForm)LVAnalogOutput.GetApp().MainForm;
            // From a worker thread the call is reposted asynchronously with the same record and
            // this invocation returns at once; the queued call then runs on the UI thread, where
            // InvokeRequired is false.
            if (moduleForm.InvokeRequired)
            {
                moduleForm.BeginInvoke(new MethodInvoker_AssignValuesToSettings(AssignValuesToSettings), new object[] { analogOutputDeserialize });
                return;
            }
            LVAnalogOutputSettings settings = moduleForm.SettingsAnalogOutput;
            // Window geometry is set on the UI thread before the settings lock is taken, so it is
            // not covered by the lock.
            moduleForm.Location = analogOutputDeserialize.WindowLocation;
            moduleForm.Size = analogOutputDeserialize.WindowSize;
            lock (settings)
            {
                // The record stores enum settings as int codes; each is cast back to its enum type
                // here, and AssignSettingsToValues casts them to int again.
                settings["Function"].Value = (LVEmsAnalogOutput.FunctionType)(analogOutputDeserialize.FunctionType);
                // The two command names are written in opposite order depending on Units: with
                // SI or PartialSI the CommandNameImp value goes in first, otherwise CommandName does.
                // Keep the order per branch if either setter depends on the other.
                if (analogOutputDeserialize.Units == (int)LVEmsGlobal.UnitsEnum.SI || analogOutputDeserialize.Units == (int)LVEmsGlobal.UnitsEnum.PartialSI)
                {
                    settings["CommandNameImp"].Value = (LVEmsAnalogOutput.CommandNameImp)(analogOutputDeserialize.CommandNameImp);
                    settings["CommandName"].Value = (LVEmsAnalogOutput.CommandName)(analogOutputDeserialize.CommandName);
                }
                else
                {
                    settings["CommandName"].Value = (LVEmsAnalogOutput.CommandName)(analogOutputDeserialize.CommandName);
                    settings["CommandNameImp"].Value = (LVEmsAnalogOutput.CommandNameImp)(analogOutputDeserialize.CommandNameImp);
                }
                settings["MaxCommand"].Value = analogOutputDeserialize.MaxCommand;
                settings["VoltageForMaxCommand"].Value = analogOutputDeserialize.VoltageForMaxCommand;
                settings["MinCommand"].Value = analogOutputDeserialize.MinCommand;
                settings["VoltageForMinCommand"].Value = analogOutputDeserialize.VoltageForMinCommand;
                settings["CommandStep"].Value = analogOutputDeserialize.CommandStep;
                settings["CommandValue"].Value = analogOutputDeserialize.CommandValue;
                settings["Waveform"].Value = (LVEmsAnalogOutput.Waveform)analogOutputDeserialize.Waveform;
                settings["Frequency"].Value = analogOutputDeserialize.Frequency;
                settings["Amplitude"].Value = analogOutputDeserialize.Amplitude;
                // Units is not written to the settings in this method; it only picks the order of
                // the command-name writes above, while AssignSettingsToValues reads settings.Units
                // back.
                settings["Status"].Value = (StartStopStatus)analogOutputDeserialize.Status;
            }
        }
        /// <summary>
        /// Copies every setting and the window geometry into the record passed by ref. Unlike
        /// AssignValuesToSettings it does not marshal to the UI thread; it takes the same lock.
        /// </summary>
        public void AssignSettingsToValues(ref LVAnalogOutputSerializable analogOutputSerialize)
        {
            LVAnalogOutputModuleForm moduleForm = (LVAnalogOutputModuleForm)LVAnalogOutput.GetApp().MainForm;
            LVAnalogOutputSettings settings = moduleForm.SettingsAnalogOutput;
            // Takes the lock that AssignValuesToSettings holds, so a record is not read while
            // another is being applied.
            lock (settings)
            {
                analogOutputSerialize.FunctionType = (int)settings["Function"].Value;
                analogOutputSerialize.CommandName = (int)settings["CommandName"].Value;
                analogOutputSerialize.CommandNameImp = (int)settings["CommandNameImp"].Value;
                // Each float field is unboxed with a float cast, so the setting must hold a boxed
                // float; a double or int stored there throws InvalidCastException.
                analogOutputSerialize.MaxCommand = (float)settings["MaxCommand"].Value;
                analogOutputSerialize.VoltageForMaxCommand = (float)settings["VoltageForMaxCommand"].Value;
                analogOutputSerialize.MinCommand = (float)settings["MinCommand"].Value;
                analogOutputSerialize.VoltageForMinCommand = (float)settings["VoltageForMinCommand"].Value;
                analogOutputSerialize.CommandStep = (float)settings["CommandStep"].Value;
                analogOutputSerialize.CommandValue = (float)settings["CommandValue"].Value;
                analogOutputSerialize.Waveform = (int)settings["Waveform"].Value;
                analogOutputSerialize.Frequency = (float)settings["Frequency"].Value;
                analogOutputSerialize.Amplitude = (float)settings["Amplitude"].Value;
                analogOutputSerialize.Status = (int)settings["Status"].Value;
                // Units comes from a property of the settings object, not from an indexed entry
                // like the other fields.
                analogOutputSerialize.Units = (int)settings.Units;
                analogOutputSerialize.WindowLocation = moduleForm.Location;
                analogOutputSerialize.WindowSize = moduleForm.Size;
            }
        }
    }
}
