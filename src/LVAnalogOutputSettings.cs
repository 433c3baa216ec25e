/*
 * Holds the settings of one analog output channel and turns them into device calls and panel
 * layout. Each setting's SettingsChanged event goes to OnSettingsChanged. That handler first calls
 * WriteSetting, which pushes the value to the controller chosen by module9063Index and recomputes
 * the output count in UpdateAOValue. It then applies per-setting rules: it keeps CommandName and
 * CommandNameImp equal, resets ranges through ChangeAOSettings, and refuses a maximum below the
 * last accepted minimum or the reverse. UnitsChanged rescales torque and wind speed ranges when
 * the unit system moves between the SI and Imperial families, and UpdateInterface with
 * UpdateCommandName then shows the fields for the current function with unit labels.
 */
using RaltaLia.AcqInterfaces;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Localization;
using RaltaLia.Settings;
using LVEmsAnalogOutput = RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;
using LVEmsCommon = RaltaLia.LVDacEms.LVEmsCommon;
using System.ComponentModel;
using System.Windows.Forms;

namespace RaltaLia.Instruments.LVAnalogOutput
{
    /// <summary>
    /// Analog output settings.
    /// </summary>
    public class LVAnalogOutputSettings : Setting
    {
        /// <summary>
        /// Order of the settings on the function selection panel.
        /// </summary>
        public const int FunctionSelectionOrder = 2;

        /// <summary>
        /// Order of the settings on the function settings panel.
        /// </summary>
        public const int FunctionSettingsOrder = 1;

        /// <summary>
        /// Read by UpdateInterface to choose between the DC field set and the Shape field set.
        /// </summary>
        private LVEmsAnalogOutput.FunctionType function;
        private LVEmsAnalogOutput.ButtonType buttonType;
        /// <summary>
        /// Switched on by ChangeAOSettings to pick default ranges. UpdateCommandName, UnitsChanged
        /// and OnSettingsChanged read the CommandName setting's value instead.
        /// </summary>
        private LVEmsAnalogOutput.CommandName commandName;
        private LVEmsAnalogOutput.CommandNameImp commandNameImp;
        private float commandValue;
        private LVEmsAnalogOutput.Waveform waveform;
        private StartStopStatus status;
        /// <summary>
        /// Current unit system. Only UnitsChanged changes it, after any rescaling. It is read to
        /// choose labels, the visible command selector and the Imperial scale factors.
        /// </summary>
        private LVEmsGlobal.UnitsEnum unitType;
        /// <summary>
        /// Instance index passed to the factory to get the controller. It stays zero until
        /// SetModule9063Index is called.
        /// </summary>
        private int module9063Index;
        /// <summary>
        /// Last accepted MinCommand and MaxCommand. OnSettingsChanged checks each new bound against
        /// the other and restores these on refusal, and ChangeAOSettings resets them after loading
        /// a new range.
        /// </summary>
        private float oldMinAOValue;
        private float oldMaxAOValue;
        /// <summary>
        /// These starting values match the DefaultValue attributes of the matching properties.
        /// </summary>
        private float maxCommand = 10f;
        private float voltageForMaxCommand = 10f;
        private float minCommand = -10f;
        private float voltageForMinCommand = -10f;
        private float commandStep = 0.1f;
        private float frequency = 30f;
        private float amplitude = 5f;
        /// <summary>
        /// Last accepted VoltageForMinCommand and VoltageForMaxCommand, used like the command
        /// bounds above. They start at the full ±10 V span, so any voltage pair inside it is
        /// accepted at first.
        /// </summary>
        private float oldMinAOOutput = -10f;
        private float oldMaxAOOutput = 10f;

        /// <summary>
        /// Initializes the analog output settings.
        /// </summary>
        public LVAnalogOutputSettings()
        {
            // Register event handlers.
            this["Function"].SettingsChanged += this.OnSettingsChanged;
            this["ButtonType"].SettingsChanged += this.OnSettingsChanged;
            this["CommandName"].SettingsChanged += this.OnSettingsChanged;
            this["CommandNameImp"].SettingsChanged += this.OnSettingsChanged;
            this["MaxCommand"].SettingsChanged += this.OnSettingsChanged;
            this["VoltageForMaxCommand"].SettingsChanged += this.OnSettingsChanged;
            this["MinCommand"].SettingsChanged += this.OnSettingsChanged;
            this["VoltageForMinCommand"].SettingsChanged += this.OnSettingsChanged;
            this["CommandStep"].SettingsChanged += this.OnSettingsChanged;
            this["CommandValue"].SettingsChanged += this.OnSettingsChanged;
            this["Waveform"].SettingsChanged += this.OnSettingsChanged;
            this["Frequency"].SettingsChanged += this.OnSettingsChanged;
            this["Amplitude"].SettingsChanged += this.OnSettingsChanged;
            this["Status"].SettingsChanged += this.OnSettingsChanged;

            // Runs after the handlers are attached, so the ranges and the accepted-bound fields
            // start out matching the command held in commandName. Its value writes reach
            // OnSettingsChanged, which returns early at this point.
            this.ChangeAOSettings();
        }

        /// <summary>
        /// Gets or sets the function.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSelectionOrder, "FunctionSelection", "Function", ""), TypeConverter(typeof(EnumerationConverter)), Browsable(true), Localizable(true), ReadOnly(false), DefaultValue(LVEmsAnalogOutput.FunctionType.DC)]
        public LVEmsAnalogOutput.FunctionType Function
        {
            get
            {
                // UpdateInterface reads the field directly, so the panel layout follows whatever
                // value was last stored here.
                return this.function;
            }
            set
            {
                this.function = value;
            }
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "CommandName", ""), TypeConverter(typeof(EnumerationConverter)), Browsable(true), Localizable(true), ReadOnly(false), DefaultValue(LVEmsAnalogOutput.CommandName.Voltage)]
        public LVEmsAnalogOutput.CommandName CommandName
        {
            get
            {
                return this.commandName;
            }
            set
            {
                // The CommandName setting's value, not this field, is what the handlers mirror
                // into CommandNameImp.
                this.commandName = value;
            }
        }

        /// <summary>
        /// Gets or sets the button type.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "ButtonType", ""), TypeConverter(typeof(EnumerationConverter)), Browsable(true), Localizable(true), ReadOnly(false), DefaultValue(LVEmsAnalogOutput.ButtonType.Potentiometer)]
        public LVEmsAnalogOutput.ButtonType ButtonType
        {
            get
            {
                return this.buttonType;
            }
            set
            {
                this.buttonType = value;
            }
        }

        /// <summary>
        /// Gets or sets the command for the Imperial system units.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "CommandName", ""), TypeConverter(typeof(EnumerationConverter)), Browsable(true), Localizable(true), ReadOnly(false), DefaultValue(LVEmsAnalogOutput.CommandNameImp.Voltage)]
        public LVEmsAnalogOutput.CommandNameImp CommandNameImp
        {
            get
            {
                // Shares the CommandName translation key, so it carries the same label as
                // CommandName. UpdateInterface shows only one of the two, chosen by unit family.
                return this.commandNameImp;
            }
            set
            {
                this.commandNameImp = value;
            }
        }


        /// <summary>
        /// Gets or sets the max command.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "MaxCommand", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), -10000F, 10000F, "0.0", false), ReadOnly(false), Step(1.0f, 0.1f), DefaultValue(10.0f)]
        public float MaxCommand
        {
            get
            {
                // Validation allows ±10000, while ChangeAOSettings and UnitsChanged also set the
                // setting's own Bottom and Up per command, for example ±80000 for Speed.
                return this.maxCommand;
            }
            set
            {
                this.maxCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the voltage for the max command.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "VoltageForMaxCommand", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), -10F, 10F, "0.0", false), ReadOnly(false), Step(1.0f, 0.1f), DefaultValue(10.0f)]
        public float VoltageForMaxCommand
        {
            get
            {
                // Limited to ±10 V, the same span that UpdateAOValue maps onto the device's count
                // range.
                return this.voltageForMaxCommand;
            }
            set
            {
                this.voltageForMaxCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the min command.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "MinCommand", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), -10000F, 10000F, "0.0", false), ReadOnly(false), Step(1.0f, 0.1f), DefaultValue(-10.0f)]
        public float MinCommand
        {
            get
            {
                return this.minCommand;
            }
            set
            {
                this.minCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the voltage for the min command.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "VoltageForMinCommand", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), -10F, 10F, "0.0", false), ReadOnly(false), Step(1.0f, 0.1f), DefaultValue(-10.0f)]
        public float VoltageForMinCommand
        {
            get
            {
                return this.voltageForMinCommand;
            }
            set
            {
                this.voltageForMinCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the step between the command values.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "CommandStep", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), 0.1f, 10000F, "0.0", false), ReadOnly(false), Step(0.5f, 0.1f), DefaultValue(0.1f)]
        public float CommandStep
        {
            get
            {
                // Validation starts at 0.1, while ChangeAOSettings sets the setting's Bottom to
                // 0.01 in the Voltage case and UnitsChanged may scale the value down by
                // 0.11298485.
                return this.commandStep;
            }
            set
            {
                this.commandStep = value;
            }
        }

        /// <summary>
        /// Gets or sets the command value.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "CommandValue", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), -10F, 10F, "0.0", false), ReadOnly(false), Step(1.0f, 0.1f), DefaultValue(0.0f)]
        public float CommandValue
        {
            get
            {
                // Validation spans ±10, but the MaxCommand and MinCommand handlers move this
                // setting's Up and Bottom to the accepted command range. UpdateAOValue maps this
                // value to the output.
                return this.commandValue;
            }
            set
            {
                this.commandValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the waveform.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "Waveform", ""), TypeConverter(typeof(EnumerationConverter)), Browsable(true), Localizable(true), ReadOnly(false), DefaultValue(LVEmsAnalogOutput.Waveform.Sine)]
        public LVEmsAnalogOutput.Waveform Waveform
        {
            get
            {
                return this.waveform;
            }
            set
            {
                this.waveform = value;
            }
        }

        /// <summary>
        /// Gets or sets the frequency.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "Frequency", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), 0.0f, 100.0f, "0", false), ReadOnly(false), Step(10.0f, 1.0f), DefaultValue(30.0f)]
        public float Frequency
        {
            get
            {
                // Sent to the device as a float by WriteSetting. The attribute allows 0 to 100,
                // shown with no decimals.
                return this.frequency;
            }
            set
            {
                this.frequency = value;
            }
        }

        /// <summary>
        /// Gets or sets the amplitude.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "Amplitude", ""), TypeConverter(typeof(FloatTypeConverter)), Browsable(true), Localizable(true), Validation(typeof(float), 0.0f, 10.0f, "0.0", false), ReadOnly(false), Step(1.0f, 0.1f), DefaultValue(5.0f)]
        public float Amplitude
        {
            get
            {
                // Sent to the device by WriteSetting. The attribute allows 0 to 10.
                return this.amplitude;
            }
            set
            {
                this.amplitude = value;
            }
        }
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [RaltaLia.Settings.Translation("RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings", FunctionSettingsOrder, "FunctionSettings", "Status", ""), TypeConverter(typeof(EnumerationConverter)), Browsable(true), Localizable(true), ReadOnly(false), DefaultValue(StartStopStatus.Stop)]
        public StartStopStatus Status
        {
            get
            {
                // Written to the device to start or stop the output. UpdateInterface shows it only
                // for the Shape function.
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// Sets the value of the corresponding properties in the
        /// device.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        public override void WriteSetting(string name)
        {
            // Needs the application, its module and the module form to exist. OnSettingsChanged
            // checks the application before calling here, and UpdateAOValue repeats the checks
            // itself.
            LVAnalogOutputModule module = LVAnalogOutput.GetApp().Module;
            IFactory factory = module.AcqFactory;
            // module9063Index picks which controller instance receives these writes.
            IEmsDaiController ctrl = (IEmsDaiController)factory.GetMultiInstanceOf(typeof(IEmsDaiController), this.module9063Index);
            LVAnalogOutputModuleForm frm = (LVAnalogOutputModuleForm)module.ModuleForm;

            // Only these five names reach the device directly. Any other name, such as the command
            // range or CommandValue, only leads to UpdateAOValue below.
            switch (name)
            {
                case "Function":
                        // The form's AnalogOutputIndex selects the channel on the controller in
                        // every call of this switch.
                        ctrl.SetAnalogOutputFunction(frm.AnalogOutputIndex, (LVEmsAnalogOutput.FunctionType)this["Function"].Value);
                        break;
                case "Waveform":
                        ctrl.SetAnalogOutputWaveform(frm.AnalogOutputIndex, (LVEmsAnalogOutput.Waveform)this["Waveform"].Value);
                        break;
                case "Frequency":
                        ctrl.SetAnalogOuputFrequency(frm.AnalogOutputIndex, (float)this["Frequency"].Value);
                        break;
                case "Amplitude":
                        ctrl.SetAnalogOuputAmplitude(frm.AnalogOutputIndex, (float)this["Amplitude"].Value);
                        break;
                case "Status":
                        // Start or stop is sent on its own. The Shape parameters above are written
                        // separately as each of them changes.
                        ctrl.SetAnalogOutputStartStop(frm.AnalogOutputIndex, (StartStopStatus)this["Status"].Value);
                        break;
            }
            // Runs for every name, so each setting change also resends the DC output value
            // computed from the current command range and voltages.
            this.UpdateAOValue();
        }

        /// <summary>
        /// Sets the value of all the corresponding properties in the
        /// device.
        /// </summary>
        public override void WriteAllSettings()
        {
            // Writes the function before the waveform parameters and the start or stop status
            // last. ButtonType has no case in WriteSetting, so that call only triggers
            // UpdateAOValue. In all, the output value is recomputed and sent six times.
            this.WriteSetting("Function");
            this.WriteSetting("ButtonType");
            this.WriteSetting("Waveform");
            this.WriteSetting("Frequency");
            this.WriteSetting("Amplitude");
            this.WriteSetting("Status");
        }

        /// <summary>
        /// Switches the unit system, rescaling the command range and value when the family changes,
        /// then refreshes the panel.
        /// </summary>
        public void UnitsChanged(LVEmsGlobal.UnitsEnum units)
        {
            // True only when moving from SI or PartialSI to Imperial or PartialImperial, or the
            // reverse. SI to PartialSI, or Imperial to PartialImperial, skips the rescaling but
            // still updates unitType and the panel below.
            if (((this.unitType == LVEmsGlobal.UnitsEnum.SI)
                            && (units == LVEmsGlobal.UnitsEnum.Imperial))
                            || ((this.unitType == LVEmsGlobal.UnitsEnum.SI)
                            && (units == LVEmsGlobal.UnitsEnum.PartialImperial))
                            || ((this.unitType == LVEmsGlobal.UnitsEnum.PartialSI)
                            && (units == LVEmsGlobal.UnitsEnum.Imperial))
                            || ((this.unitType == LVEmsGlobal.UnitsEnum.PartialSI)
                            && (units == LVEmsGlobal.UnitsEnum.PartialImperial))
                            || ((units == LVEmsGlobal.UnitsEnum.SI)
                            && (this.unitType == LVEmsGlobal.UnitsEnum.Imperial))
                            || ((units == LVEmsGlobal.UnitsEnum.SI)
                            && (this.unitType == LVEmsGlobal.UnitsEnum.PartialImperial))
                            || ((units == LVEmsGlobal.UnitsEnum.PartialSI)
                            && (this.unitType == LVEmsGlobal.UnitsEnum.Imperial))
                            || ((units == LVEmsGlobal.UnitsEnum.PartialSI)
                            && (this.unitType == LVEmsGlobal.UnitsEnum.PartialImperial)))
            {

                float factor;
                // The command value is read before the range: the MaxCommand and MinCommand
                // handlers hold it within the new range while it still is in the old units.
                float oldCommandValue = (float)base["CommandValue"].Value;

                // Only Torque and WindSpeed are rescaled; every other command keeps its numbers,
                // and only its labels may change. The switch reads CommandName, which
                // OnSettingsChanged keeps equal to CommandNameImp.
                switch ((LVEmsAnalogOutput.CommandName)base["CommandName"].Value)
                {
                    case LVEmsAnalogOutput.CommandName.Torque:
                        if ((units == LVEmsGlobal.UnitsEnum.Imperial)
                                    || (units == LVEmsGlobal.UnitsEnum.PartialImperial))
                        {
                            // The two torque factors are near reciprocals (8.850744 × 0.11298485 ≈
                            // 1.0), so a round trip restores the values: a 3.0 maximum becomes
                            // about 26.55 and then about 3.0 again.
                            factor = 8.850744f;
                        }
                        else
                        {
                            factor = 0.11298485f;
                        }

                        // Max is written before Min. With the default ±3 torque range going
                        // Imperial, the new max 26.55 is checked against the old min -3, then the
                        // new min -26.55 against the new max 26.55, so both checks pass.
                        base["MaxCommand"].Bottom = (float)base["MaxCommand"].Bottom * factor;
                        base["MaxCommand"].Up = (float)base["MaxCommand"].Up * factor;
                        base["MaxCommand"].Value = (float)base["MaxCommand"].Value * factor;

                        base["MinCommand"].Bottom = (float)base["MinCommand"].Bottom * factor;
                        base["MinCommand"].Up = (float)base["MinCommand"].Up * factor;
                        base["MinCommand"].Value = (float)base["MinCommand"].Value * factor;

                        // Only the step value is scaled; its Bottom and Up keep their old numbers.
                        base["CommandStep"].Value = (float)base["CommandStep"].Value * factor;
                        // Uses the value saved before the range changed, so any clamping done by
                        // the range handlers does not carry into the converted value.
                        base["CommandValue"].Value = oldCommandValue * factor;

                        break;
                    case LVEmsAnalogOutput.CommandName.WindSpeed:
                        if ((units == LVEmsGlobal.UnitsEnum.Imperial)
                                     || (units == LVEmsGlobal.UnitsEnum.PartialImperial))
                        {
                            // 2.2356 × 0.4473072 ≈ 1.0 as well, so the default wind speed maximum
                            // of 12 becomes about 26.83 and returns to about 12.
                            factor = 2.2356f;
                        }
                        else
                        {
                            factor = 0.4473072f;
                        }

                        base["MaxCommand"].Bottom = (float)base["MaxCommand"].Bottom * factor;
                        base["MaxCommand"].Up = (float)base["MaxCommand"].Up * factor;
                        base["MaxCommand"].Value = (float)base["MaxCommand"].Value * factor;

                        base["MinCommand"].Bottom = (float)base["MinCommand"].Bottom * factor;
                        base["MinCommand"].Up = (float)base["MinCommand"].Up * factor;
                        base["MinCommand"].Value = (float)base["MinCommand"].Value * factor;

                        base["CommandStep"].Value = (float)base["CommandStep"].Value * factor;
                        base["CommandValue"].Value = oldCommandValue * factor;
                        break;
                }
            }

            // Stored only after rescaling and before UpdateInterface, which reads it to choose
            // CommandName or CommandNameImp and the unit labels.
            this.unitType = units;
            this.UpdateInterface();
        }

        public void SetModule9063Index(int index)
        {
            // Later device writes go to the controller instance with this index. Nothing here
            // resends the current settings after the change.
            this.module9063Index = index;
        }

        /// <summary>
        /// Updates the Command Name.
        /// </summary>
        public void UpdateCommandName()
        {
            // Labels the range, step and value fields with the unit of the selected command. Any
            // CommandName value not listed leaves the labels as they were.
            switch ((LVEmsAnalogOutput.CommandName)base["CommandName"].Value)
            {
                case LVEmsAnalogOutput.CommandName.Voltage:
                    // Range and step fields get the unit added in parentheses to their base name.
                    // The value field takes a ready-made label from the shared strings.
                    base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (V)");

                    base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (V)");

                    base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (V)");

                    base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameVoltage);
                    break;

                case LVEmsAnalogOutput.CommandName.Current:
                    base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (A)");

                    base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (A)");

                    base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (A)");

                    base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameCurrent);
                    break;

                case LVEmsAnalogOutput.CommandName.Speed:
                    base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (r/min)");

                    base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (r/min)");

                    base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (r/min)");

                    base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameSpeed);
                    break;

                case LVEmsAnalogOutput.CommandName.Torque:
                    // Torque and WindSpeed are the only commands whose unit follows unitType. The
                    // SI family gets SI labels and the Imperial family the Imperial ones, matching
                    // the factors applied in UnitsChanged and ChangeAOSettings.
                    if ((this.unitType == LVEmsGlobal.UnitsEnum.SI) || (this.unitType == LVEmsGlobal.UnitsEnum.PartialSI))
                    {
                        base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (N·m)");

                        base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (N·m)");

                        base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (N·m)");

                        base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameTorque);
                    }
                    else
                    {
                        // The Imperial torque unit comes from the translation strings instead of a
                        // fixed literal.
                        base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (" + Instruments.LVAnalogOutput.Resources.Translation.Strings.UnitTorqueImp + ")");

                        base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (" + Instruments.LVAnalogOutput.Resources.Translation.Strings.UnitTorqueImp + ")");

                        base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (" + Instruments.LVAnalogOutput.Resources.Translation.Strings.UnitTorqueImp + ")");

                        base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameTorqueImp);
                    }
                    break;

                case LVEmsAnalogOutput.CommandName.Frequency:
                    base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (Hz)");

                    base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (Hz)");

                    base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (Hz)");

                    base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameFrequency);
                    break;
                case LVEmsAnalogOutput.CommandName.Ratio:
                    base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (%)");

                    base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (%)");

                    base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (%)");

                    base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameRatio);
                    break;
                case LVEmsAnalogOutput.CommandName.Angle:
                    base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (°)");

                    base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (°)");

                    base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (°)");

                    base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameAngle);
                    break;
                case LVEmsAnalogOutput.CommandName.WindSpeed:
                    if ((this.unitType == LVEmsGlobal.UnitsEnum.SI) || (this.unitType == LVEmsGlobal.UnitsEnum.PartialSI))
                    {
                        base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (m/s)");

                        base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (m/s)");

                        base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (m/s)");

                        base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameWindSpeed);
                    }
                    else
                    {
                        base["MaxCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MaxCommand + " (mph)");

                        base["MinCommand"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.MinCommand + " (mph)");

                        base["CommandStep"].SetDisplayName(Instruments.LVAnalogOutput.Resources.Translation.Strings.CommandStep + " (mph)");

                        base["CommandValue"].SetDisplayName(LVEmsCommon.Resources.Translation.Strings.AOCmdNameWindSpeedImp);
                    }
                    break;
            }
        }

        public LVEmsGlobal.UnitsEnum Units
        {
            // Returns the unit system last passed to UnitsChanged.
            get { return this.unitType; }
        }

        #region Helper methods

        /// <summary>
        /// Called when a property changes.
        /// </summary>
        /// <param name="sender">not used.</param>
        /// <param name="args">not used.</param>
        protected void OnSettingsChanged(object sender, SettingEventArgs args)
        {
            // The constructor's ChangeAOSettings can get here before the application exists:
            // there is no device to write nor panel to update yet.
            if (LVAnalogOutput.GetApp() == null)
            {
                return;
            }

            // The device write and output recompute come first for every setting, before the rules
            // below can revert or clamp values. Those reverts and clamps fire this handler again
            // and resend.
            this.WriteSetting(args.Setting.PropertyName);
            switch (args.Setting.PropertyName)
            {
                case "Function":
                    this.UpdateInterface();
                    break;
                case "ButtonType":
                    this.UpdateInterface();
                    break;
                case "CommandName":
                    this.UpdateCommandName();

                    // The cast relies on CommandName and CommandNameImp sharing underlying values.
                    // The inequality check stops the mirroring: setting CommandNameImp fires its
                    // own case, which finds the two equal and does nothing more.
                    if ((LVEmsAnalogOutput.CommandNameImp)base["CommandNameImp"].Value != (LVEmsAnalogOutput.CommandNameImp)base["CommandName"].Value)
                    {
                        base["CommandNameImp"].Value = (LVEmsAnalogOutput.CommandNameImp)base["CommandName"].Value;
                    }
                    // Resets the range to the new command's defaults. The MaxCommand and
                    // MinCommand handlers fired inside it may already clamp CommandValue.
                    this.ChangeAOSettings();
                    // Final clamp against the loaded range. For example, going from Speed with a
                    // value of 2000 to Voltage gives a max of 10, so the value ends at 10.
                    if ((float)base["CommandValue"].Value > (float)base["MaxCommand"].Value)
                    {
                        base["CommandValue"].Value = (float)base["MaxCommand"].Value;
                    }
                    else if ((float)base["CommandValue"].Value < (float)base["MinCommand"].Value)
                    {
                        base["CommandValue"].Value = (float)base["MinCommand"].Value;

                    }
                    break;

                case "CommandNameImp":
                    this.UpdateCommandName();

                    // Only mirrors the value into CommandName. That write fires the CommandName
                    // case, which resets the ranges and clamps the value.
                    if ((LVEmsAnalogOutput.CommandName)base["CommandName"].Value 
                        != (LVEmsAnalogOutput.CommandName)base["CommandNameImp"].Value)
                    {
                        base["CommandName"].Value = (LVEmsAnalogOutput.CommandName)base["CommandNameImp"].Value;
                    }

                    break;

                case "MaxCommand":
                    // oldMinAOValue is the last accepted minimum, so a maximum equal to it is
                    // allowed. With a minimum of -10, a maximum of -12 is refused and 10 is
                    // restored.
                    if ((float)base["MaxCommand"].Value >= oldMinAOValue)
                    {
                        if ((float)base["CommandValue"].Value > (float)base["MaxCommand"].Value)
                        {
                            base["CommandValue"].Value = (float)base["MaxCommand"].Value;
                        }
                        // Also moves the CommandValue field's upper bound to the new maximum.
                        base["CommandValue"].Up = base["MaxCommand"].Value;
                        oldMaxAOValue = (float)base["MaxCommand"].Value;
                    }
                    else
                    {
                        // Restoring fires this case again. The old maximum passes, because each
                        // accepted bound was checked against the other, so oldMinAOValue ≤
                        // oldMaxAOValue holds.
                        base["MaxCommand"].Value = this.oldMaxAOValue;
                        MessageBox.Show(Instruments.LVAnalogOutput.Resources.Translation.Strings.MsgMaxValue);
                    }
                    break;

                case "MinCommand":
                    // Mirrors the MaxCommand rule: the minimum may equal but not exceed the last
                    // accepted maximum.
                    if ((float)base["MinCommand"].Value <= oldMaxAOValue)
                    {
                        if ((float)base["CommandValue"].Value < (float)base["MinCommand"].Value)
                        {
                            base["CommandValue"].Value = (float)base["MinCommand"].Value;
                        }
                        // The CommandValue field's lower bound follows the accepted minimum.
                        base["CommandValue"].Bottom = base["MinCommand"].Value;
                        oldMinAOValue = (float)base["MinCommand"].Value;
                    }
                    else
                    {
                        base["MinCommand"].Value = this.oldMinAOValue;
                        MessageBox.Show(Instruments.LVAnalogOutput.Resources.Translation.Strings.MsgMinValue);
                    }
                    break;

                case "VoltageForMaxCommand":
                    // Same rule for the voltages. They set no bounds on other fields and only feed
                    // the mapping in UpdateAOValue.
                    if ((float)base["VoltageForMaxCommand"].Value >= oldMinAOOutput)
                    {
                        oldMaxAOOutput = (float)base["VoltageForMaxCommand"].Value;
                    }
                    else
                    {
                        // Restoring fires this case again with a value that already passed, so the
                        // loop stops there.
                        base["VoltageForMaxCommand"].Value = this.oldMaxAOOutput;
                        MessageBox.Show(Instruments.LVAnalogOutput.Resources.Translation.Strings.MsgMaxValue);
                    }
                    break;
                case "VoltageForMinCommand":
                    if ((float)base["VoltageForMinCommand"].Value <= oldMaxAOOutput)
                    {
                        oldMinAOOutput = (float)base["VoltageForMinCommand"].Value;
                    }
                    else
                    {
                        base["VoltageForMinCommand"].Value = this.oldMinAOOutput;
                        MessageBox.Show(Instruments.LVAnalogOutput.Resources.Translation.Strings.MsgMinValue);
                    }
                    break;
                // These names need nothing beyond the device write and recompute already done
                // above.
                case "CommandValue":
                case "CommandStep":
                case "Frequency":
                case "Amplitude":
                case "Waveform":
                    break;
            }
        }

        /// <summary>
        /// Updates the panel.
        /// </summary>
        private void UpdateInterface()
        {
            // Every field except Function is hidden first, so only the fields chosen below show. A
            // function value other than DC or Shape leaves them all hidden.
            this["ButtonType"].Visible = false;

            this["CommandName"].Visible = false;

            this["CommandNameImp"].Visible = false;

            this["MaxCommand"].Visible = false;
            this["VoltageForMaxCommand"].Visible = false;
            this["MinCommand"].Visible = false;
            this["VoltageForMinCommand"].Visible = false;
            this["CommandStep"].Visible = false;
            this["CommandValue"].Visible = false;

            this["Waveform"].Visible = false;
            this["Frequency"].Visible = false;
            this["Amplitude"].Visible = false;
            this["Status"].Visible = false;

            switch (this.function)
            {
                case LVEmsAnalogOutput.FunctionType.DC: //DC
                    this["ButtonType"].Visible = true;

                    // Exactly one of the two command selectors is shown, chosen by unit family.
                    if ((this.unitType == LVEmsGlobal.UnitsEnum.SI) || (this.unitType == LVEmsGlobal.UnitsEnum.PartialSI))
                    {
                        this["CommandName"].Visible = true;
                    }
                    else
                    {
                        this["CommandNameImp"].Visible = true;
                    }

                    this["MaxCommand"].Visible = true;
                    // Each command bound is shown next to the voltage it maps to in UpdateAOValue.
                    this["VoltageForMaxCommand"].Visible = true;
                    this["MinCommand"].Visible = true;
                    this["VoltageForMinCommand"].Visible = true;
                    this["CommandStep"].Visible = true;
                    this["CommandValue"].Visible = true;

                    break;

                case LVEmsAnalogOutput.FunctionType.Shape://Shape
                    this["Waveform"].Visible = true;
                    this["Frequency"].Visible = true;
                    this["Amplitude"].Visible = true;
                    this["Status"].Visible = true;
                    break;
            }
            // Refreshes the unit labels, since UnitsChanged may have just changed unitType.
            this.UpdateCommandName();
        }


        /// <summary>
        /// Loads the default range, step and voltage span for the command in the commandName field,
        /// then records the new bounds as the accepted ones.
        /// </summary>
        private void ChangeAOSettings()
        {
            // This is set so that an issue does
            // not occur with a smaller range to
            // a bigger range with checking in the 
            // OnSettingsChange method
            this["VoltageForMaxCommand"].Value = 10.0f;
            this["VoltageForMinCommand"].Value = -10.0f;
            // Only the Voltage case sets CommandStep's Bottom and Up. The other cases leave the
            // step bounds as they were.
            switch (this.commandName)
            {
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.Voltage:
                    base["MaxCommand"].Bottom = -10000f;
                    base["MaxCommand"].Up = 10000f;
                    base["MaxCommand"].Value = 10.0f;
                    base["MinCommand"].Bottom = -10000f;
                    base["MinCommand"].Up = 10000f;
                    base["MinCommand"].Value = -10.0f;
                    base["CommandStep"].Bottom = 0.01f;
                    base["CommandStep"].Up = 10000f;
                    base["CommandStep"].Value = 0.1f;
                    break;
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.Current:
                    base["MaxCommand"].Bottom = -10000f;
                    base["MaxCommand"].Up = 10000f;
                    // Each case writes MaxCommand before MinCommand, and each write is checked by
                    // OnSettingsChanged against the previous command's accepted opposite bound.
                    base["MaxCommand"].Value = 4.0f;
                    base["MinCommand"].Bottom = -10000f;
                    base["MinCommand"].Up = 10000f;
                    base["MinCommand"].Value = -4.0f;
                    base["CommandStep"].Value = 0.1f;
                    break;
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.Speed:
                    base["MaxCommand"].Bottom = -80000f;
                    base["MaxCommand"].Up = 80000f;
                    base["MaxCommand"].Value = 2500f;
                    base["MinCommand"].Bottom = -80000f;
                    base["MinCommand"].Up = 80000f;
                    base["MinCommand"].Value = -2500f;
                    base["CommandStep"].Value = 0.3f;
                    break;
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.Torque:
                    // Torque and WindSpeed defaults are given in SI and scaled for the Imperial
                    // family. Imperial torque gets a maximum of 3 × 8.850744 ≈ 26.55 and bounds of
                    // about ±88507.
                    float torqueFactor = 1;

                    if ((this.unitType == LVEmsGlobal.UnitsEnum.Imperial)
                                || (this.unitType == LVEmsGlobal.UnitsEnum.PartialImperial))
                    {
                        torqueFactor = 8.850744f;
                    }

                    base["MaxCommand"].Bottom = -1 * 10000.0f * torqueFactor;
                    base["MaxCommand"].Up = 10000.0f * torqueFactor;
                    base["MaxCommand"].Value = 3.0f * torqueFactor;

                    base["MinCommand"].Bottom = -1 * 10000.0f * torqueFactor;
                    base["MinCommand"].Up = 10000.0f * torqueFactor;
                    base["MinCommand"].Value = -3.0f * torqueFactor;

                    base["CommandStep"].Value = 0.3f * torqueFactor;
                    break;
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.Frequency:
                    base["MaxCommand"].Bottom = 0f;
                    base["MaxCommand"].Up = 80000f;
                    // Frequency is the only command whose bounds start at zero.
                    base["MaxCommand"].Value = 127f;
                    base["MinCommand"].Bottom = 0f;
                    base["MinCommand"].Up = 80000f;
                    base["MinCommand"].Value = 0f;
                    base["CommandStep"].Value = 0.3f;
                    break;
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.Ratio:
                    base["MaxCommand"].Bottom = -10000f;
                    base["MaxCommand"].Up = 10000f;
                    base["MaxCommand"].Value = 100f;
                    base["MinCommand"].Bottom = -10000f;
                    base["MinCommand"].Up = 10000f;
                    base["MinCommand"].Value = 0f;
                    base["CommandStep"].Value = 1f;
                    break;
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.Angle:
                    base["MaxCommand"].Bottom = -10000f;
                    base["MaxCommand"].Up = 10000f;
                    base["MaxCommand"].Value = 179.3f;
                    base["MinCommand"].Bottom = -10000f;
                    base["MinCommand"].Up = 10000f;
                    base["MinCommand"].Value = 0f;
                    base["CommandStep"].Value = 0.3f;
                    break;
                case RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput.CommandName.WindSpeed:
                    float windFactor = 1;
                    if ((this.unitType == LVEmsGlobal.UnitsEnum.Imperial)
                                     || (this.unitType == LVEmsGlobal.UnitsEnum.PartialImperial))
                    {
                        windFactor = 2.2356f;
                    }

                    // Wind speed maps its zero-based command range onto 0 to 10 V instead of ±10
                    // V. This runs after the ±10 reset above, and 0 passes the
                    // VoltageForMinCommand check against the maximum of 10.
                    base["VoltageForMinCommand"].Value = 0.0f;
                    base["MaxCommand"].Bottom = -10000f * windFactor;
                    base["MaxCommand"].Up = 10000f * windFactor;
                    base["MaxCommand"].Value = 12.0f * windFactor;

                    base["MinCommand"].Bottom = -10000f * windFactor;
                    base["MinCommand"].Up = 10000f * windFactor;
                    base["MinCommand"].Value = 0.0f * windFactor;

                    base["CommandStep"].Value = 0.1f * windFactor;
                    break;
            }

            // Copied after all the writes, so the next MaxCommand and MinCommand checks compare
            // against this command's range rather than the previous one.
            this.oldMaxAOValue = (float)base["MaxCommand"].Value;
            this.oldMinAOValue = (float)base["MinCommand"].Value;
        }

        private void UpdateAOValue()
        {
            // Each step returns without sending if the application, its module or its form is
            // missing, so no value is sent during startup.
            LVAnalogOutput app = LVAnalogOutput.GetApp();

            if (app == null)
            {
                return;
            }

            LVAnalogOutputModule module = app.Module;

            if (module == null)
            {
                return;
            }

            LVAnalogOutputModuleForm frm = (LVAnalogOutputModuleForm)module.ModuleForm;

            if (frm == null)
            {
                return;
            }

            IFactory factory = module.AcqFactory;

            // The same controller instance that WriteSetting uses, chosen by module9063Index.
            IEmsDaiController ctrl = (IEmsDaiController)factory.GetMultiInstanceOf(typeof(IEmsDaiController), this.module9063Index);

            int index = frm.AnalogOutputIndex;

            // All five values are read from the settings, so the result reflects any clamping or
            // restoring already done by OnSettingsChanged.
            float min = (float)base["MinCommand"].Value;
            float max = (float)base["MaxCommand"].Value;
            float voltMin = (float)base["VoltageForMinCommand"].Value;
            float voltMax = (float)base["VoltageForMaxCommand"].Value;
            float cmdVal = (float)base["CommandValue"].Value;

            // Linear map from the command range to the voltage range. With Voltage defaults (±10
            // onto ±10 V), a command of 2.5 gives 2.5 V; with wind speed defaults (0 to 12 onto 0
            // to 10 V), 6 gives 5 V. If MaxCommand equals MinCommand, the float division is by
            // zero and yields infinity or NaN rather than an exception.
            float desiredValue = (cmdVal - min) / (max - min) * (voltMax - voltMin) + voltMin;

            // The controller reports the integer count range of this channel.
            int aoMin = ctrl.GetOutputAOMin(index);
            int aoMax = ctrl.GetOutputAOMax(index);

            // Maps the fixed ±10 V span, 20 V wide, onto the count range and truncates toward
            // zero. With example counts of 0 to 4095, 0 V gives 10/20 × 4095 = 2047.5, which is
            // sent as 2047.
            ctrl.SetAnalogOutputValue(index, (int)(((desiredValue - -10f) / 20f) * (aoMax - aoMin) + aoMin));
        }
        #endregion
    }
}
