/*
 * Drives a dockable panel for the analog output instrument: a diagram area, two knobs, a vertical
 * slider and a start/stop button, all kept in step with the module form's SettingsAnalogOutput.
 * OnLoad caches the module form and subscribes one handler to eleven settings. OnSettingsChanged
 * then routes each change by setting name to the Update methods, which set ranges, captions and
 * visibility from the Function and ButtonType settings. User input flows the other way: knob,
 * slider and button handlers write settings. When settings are pushed back into controls, the
 * no-event setters are used so the control's own handler does not write the setting again. The
 * slider holds CommandValue in tenths.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Acq;
using RaltaLia.Windows.Forms;
using RaltaLia.Localization;
using System.Resources;
using System.Reflection;
using RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;
using RaltaLia.Settings;


namespace RaltaLia.Instruments.LVAnalogOutput
{
    public class LVAnalogOutputGraphicPanel : WeifenLuo.WinFormsUI.Docking.DockContent, ITranslatableContainer
    {
        private RaltaLia.Windows.Forms.LVLanguagePropertyProvider languageProvider;
        private RaltaLia.Windows.Forms.LVKnobBtn firstKnobButton;
        private RaltaLia.Windows.Forms.LVGroupBox firstKnobGrpBox;
        private RaltaLia.Windows.Forms.LVGroupBox secondKnobGrpBox;
        private RaltaLia.Windows.Forms.LVKnobBtn secondKnobButton;
        private System.Windows.Forms.Panel panelDiagram;
        private System.Windows.Forms.Label labelTitle;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelSmallTitle;
        private System.Windows.Forms.Label labelSchematic;
        private RaltaLia.Windows.Forms.LVSmoothImage pictureBoxDiagram;
        private RaltaLia.Windows.Forms.LVLabel labelStartStop;
        private System.Windows.Forms.Button buttonStartStop;
        private RaltaLia.Windows.Forms.LVGroupBox slideGroupBox;
        private RaltaLia.Windows.Forms.LVLabel labelMin;
        private RaltaLia.Windows.Forms.LVLabel labelMax;
        private System.Windows.Forms.TrackBar trackBar;

        /// <summary>
        /// Cached in OnLoad and read by the event handlers, so those handlers depend on OnLoad
        /// having run. The Update methods do not use this field; they shadow it with a local taken
        /// from the module's ModuleForm.
        /// </summary>
        private LVAnalogOutputModuleForm moduleForm;
        /// <summary>
        /// Picks between the metric and imperial captions for Torque and WindSpeed. It holds the
        /// enum's default value until UnitsChanged is first called.
        /// </summary>
        private LVEmsGlobal.UnitsEnum unitType;

        /// <summary>
        /// InitializeComponent must run before the registration, because it creates
        /// languageProvider; registering earlier would store a null provider for this panel.
        /// </summary>
        public LVAnalogOutputGraphicPanel()
        {
            InitializeComponent();
            // The global table is keyed by this panel instance, which ties this panel's
            // translation IDs, such as "StartStop" on labelStartStop, to its provider.
            LVLanguage.LanguagePropertyProviderHashtable.Add(this, languageProvider);
        }

        /// <summary>
        /// Looks up the translation resource manager for the executing assembly, which is the
        /// assembly that contains this panel, rather than the caller's assembly.
        /// </summary>
        public System.Resources.ResourceManager GetRessMgr()
        {
            return Localization.LVLanguage.GetTranslateResManager(System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// The following read-only properties expose the controls that InitializeComponent builds,
        /// so owning code can reach them without going through the Update methods.
        /// </summary>
        public LVGroupBox FirstKnobGrpBox
        {
            get { return this.firstKnobGrpBox; }
        }

        public LVGroupBox SecondKnobGrpBox
        {
            get { return this.secondKnobGrpBox; }
        }

        public LVGroupBox SlideGroupBox
        {
            get { return this.slideGroupBox; }
        }

        public LVKnobBtn FirstKnobButton
        {
            get { return this.firstKnobButton; }
        }

        public LVKnobBtn SecondKnobButton
        {
            get { return this.secondKnobButton; }
        }

        public TrackBar Slider
        {
            get { return this.trackBar; }
        }

        /// <summary>
        /// Detaches the ValueChanged handler around the assignment so that a programmatic move does
        /// not run OnSliderValueChanged and write CommandValue back. That matters because a
        /// CommandValue change is what calls this method. The value must lie between
        /// trackBar.Minimum and trackBar.Maximum, since TrackBar rejects an out-of-range Value.
        /// </summary>
        public void SetSliderNoEvent(int newValue)
        {
            this.trackBar.ValueChanged -= OnSliderValueChanged;
            this.trackBar.Value = newValue;
            this.trackBar.ValueChanged += OnSliderValueChanged;
        }

        /// <summary>
        /// Maps the slider position linearly onto [MinCommand, MaxCommand] and stores the result in
        /// CommandValue. Example: with MinCommand 0 and MaxCommand 10, UpdateSlider sets the track
        /// range to 0..100, and a position of 37 gives 0 + 37 * 10 / 100 = 3.7. Both ranges are
        /// read at event time, so this stays correct after MinCommand or MaxCommand change, even
        /// before UpdateSlider has rescaled the bar.
        /// </summary>
        private void OnSliderValueChanged(object sender, EventArgs e)
        {
            float newValue, commandRange, sliderRange;

            sliderRange = this.trackBar.Maximum - this.trackBar.Minimum;
            // The settings are unboxed straight to float, so MinCommand and MaxCommand must be
            // stored as float; any other boxed type throws InvalidCastException.
            commandRange = (float)this.moduleForm.SettingsAnalogOutput["MaxCommand"].Value - (float)this.moduleForm.SettingsAnalogOutput["MinCommand"].Value;

            // (Value - Minimum) is an int but commandRange is float, so the product and the
            // division are done in float and fractional commands survive.
            newValue = (float)this.moduleForm.SettingsAnalogOutput["MinCommand"].Value + (this.trackBar.Value - this.trackBar.Minimum) * commandRange / sliderRange;
            this.moduleForm.SettingsAnalogOutput["CommandValue"].Value = newValue;
        }

        public Button ButtonStartStop
        {
            get { return buttonStartStop; }
        }

        public LVLabel LabelStartStop
        {
            get { return this.labelStartStop; }
        }

        public PictureBox Diagram
        {
            get { return this.pictureBoxDiagram; }
        }

        /// <summary>
        /// Re-applies the captions that are not covered by the language provider. The group box
        /// caption is the CommandName setting's value as a string, so it replaces the translated
        /// caption that UpdateSlider sets.
        /// </summary>
        public override void OnTranslate(object paramSender, EventArgs paramEvent)
        {
            base.OnTranslate(paramSender, paramEvent);

            Type ResxType = typeof(RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings);

            LVThreadSafe.SetPropertyFromResKey(this.labelStartStop, ResxType, "StartStop", "Text", null);
            this.slideGroupBox.Text = this.moduleForm.SettingsAnalogOutput["CommandName"].Value.ToString();
        }

        /// <summary>
        /// Picks the diagram image and title from Function and, for the function generator, from
        /// Waveform, and clears the schematic label. It returns quietly when no application
        /// instance exists yet. A Function or Waveform value outside the listed cases leaves the
        /// image and titles as they were.
        /// </summary>
        public void UpdateDiagram()
        {
            if (LVAnalogOutput.GetApp() == null)
                return;

            // Reads the settings through the application's MainForm cast to the module form, not
            // through the cached moduleForm field, so this method also works before OnLoad.
            LVAnalogOutputSettings appSettings = ((LVAnalogOutputModuleForm)LVAnalogOutput.GetApp().MainForm).SettingsAnalogOutput;

            // The label is cleared for every Function value, including ones not handled below.
            LVThreadSafe.SetProperty(this.labelSchematic, "Text", "");

            Type ResxType = typeof(RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings);
            switch ((FunctionType)appSettings["Function"].Value)
            {
                case FunctionType.CommandButton:
                    Diagram.Image = RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Images.Command_Button;
                    LVThreadSafe.SetPropertyFromResKey(this.labelTitle, ResxType, "TitleCommandButton", "Text", null);
                    LVThreadSafe.SetProperty(this.labelSmallTitle, "Text", "");
                    break;

                case FunctionType.FunctionGenerator:
                    switch ((Waveform)appSettings["Waveform"].Value)
                    {
                        case Waveform.Sine:
                            Diagram.Image = RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Images.WaveForm_Sine;
                            break;

                        case Waveform.Square:
                            Diagram.Image = RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Images.WaveForm_Square;
                            break;

                        case Waveform.Triangle:
                            Diagram.Image = RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Images.WaveForm_Triangle;
                            break;

                        case Waveform.Sawtooth:
                            Diagram.Image = RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Images.WaveForm_SawTooth;
                            break;
                    }
                    LVThreadSafe.SetPropertyFromResKey(this.labelTitle, ResxType, "TitleFunctionGenerator", "Text", null);
                    LVThreadSafe.SetProperty(this.labelSmallTitle,"Text", "");
                    break;
            }
        }


        /// <summary>
        /// Does nothing with inputData in this class. It is virtual, so a derived panel can react
        /// to acquired data.
        /// </summary>
        public virtual void UpdateData(LVAcqData inputData)
        {
        }

        /// <summary>
        /// Stores the unit system first, because the three refreshes that follow read unitType to
        /// choose between the metric and imperial Torque and WindSpeed captions.
        /// </summary>
        public void UnitsChanged(LVEmsGlobal.UnitsEnum units)
        {
            unitType = units;
            UpdateFirstKnob();
            UpdateSecondKnob();
            UpdateSlider();
        }




        #region ------------------ Event Handling Methods -------------------
        /// <summary>
        /// Runs once when the panel loads. It wires the settings to OnSettingsChanged and sets the
        /// initial slider captions and bounds. Status is not among the subscribed settings, so a
        /// change to it does not update this panel.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            this.moduleForm = ((LVAnalogOutputModuleForm)LVAnalogOutput.GetApp().MainForm);

            moduleForm.SettingsAnalogOutput["Function"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["ButtonType"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["CommandName"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["CommandNameImp"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["MaxCommand"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["MinCommand"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["CommandValue"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["CommandStep"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["Frequency"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["Amplitude"].SettingsChanged += this.OnSettingsChanged;
            moduleForm.SettingsAnalogOutput["Waveform"].SettingsChanged += this.OnSettingsChanged;

            // Puts the slider group at the knob group's position. The two share one spot, and
            // ButtonType decides which one UpdateFirstKnob and UpdateSlider show.
            this.slideGroupBox.Left = this.firstKnobGrpBox.Left;
            this.slideGroupBox.Top = this.firstKnobGrpBox.Top;
            // UpdateCommandName runs before the group box caption is read, so the CommandValue
            // DisplayName it reads reflects that update.
            moduleForm.SettingsAnalogOutput.UpdateCommandName();
            this.slideGroupBox.Text = moduleForm.SettingsAnalogOutput["CommandValue"].DisplayName;
            // The min and max labels show the raw ToString of the settings; later changes reach
            // them through the MaxCommand and MinCommand cases of OnSettingsChanged.
            this.labelMax.Text = moduleForm.SettingsAnalogOutput["MaxCommand"].Value.ToString();
            this.labelMin.Text = moduleForm.SettingsAnalogOutput["MinCommand"].Value.ToString();
        }

        /// <summary>
        /// The first knob has two jobs: in CommandButton mode it sets CommandValue, and in any
        /// other mode it sets Frequency. UpdateFirstKnob gives it the range that matches each job.
        /// </summary>
        private void OnFirstKnobButtonMovement(KnobButtonEventArgs e)
        {
            FunctionType type = (FunctionType)moduleForm.SettingsAnalogOutput["Function"].Value;

            if (type == FunctionType.CommandButton)
            {
                // If this write raises SettingsChanged, the CommandValue case pushes the value
                // back to the knob and slider through their no-event setters, which keeps the
                // slider in step without re-firing this handler.
                moduleForm.SettingsAnalogOutput["CommandValue"].Value = this.firstKnobButton.Value;
            }
            else
            {
                moduleForm.SettingsAnalogOutput["Frequency"].Value = this.firstKnobButton.Value;
            }
        }

        /// <summary>
        /// In CommandButton mode the second knob is hidden and has no setting, so movement is
        /// ignored; otherwise it drives Amplitude.
        /// </summary>
        private void OnSecondKnobButtonMovement(KnobButtonEventArgs e)
        {
            FunctionType type = (FunctionType)moduleForm.SettingsAnalogOutput["Function"].Value;

            if (type == FunctionType.CommandButton)
            {
                return;
            }
            else
            {
                moduleForm.SettingsAnalogOutput["Amplitude"].Value = this.secondKnobButton.Value;
            }
        }

        /// <summary>
        /// Toggles Status: Started becomes Stopped, and any other status becomes Started.
        /// </summary>
        private void OnButtonStartStop(object sender, EventArgs e)
        {
            StartStopStatus status = (StartStopStatus)moduleForm.SettingsAnalogOutput["Status"].Value;

            if (status != StartStopStatus.Started)
            {
                moduleForm.SettingsAnalogOutput["Status"].Value = StartStopStatus.Started;
            }
            else
            {
                moduleForm.SettingsAnalogOutput["Status"].Value = StartStopStatus.Stopped;
            }
        }

        /// <summary>
        /// Dispatches on the changed setting's name; names without a case are ignored. A Function
        /// change refreshes everything, because it decides which controls exist. The range and name
        /// settings refresh the first knob and the slider, because both depend on them.
        /// </summary>
        private void OnSettingsChanged(object obj, SettingEventArgs args)
        {
            switch (args.Setting.Name)
            {
                case "Function":
                    this.UpdateDiagram();
                    this.UpdateFirstKnob();
                    this.UpdateSecondKnob();
                    this.UpdateSlider();
                    this.UpdateStatusButton();
                    break;

                case "ButtonType":
                    this.UpdateFirstKnob();
                    this.UpdateSlider();
                    break;

                case "CommandName":
                    this.UpdateFirstKnob();
                    this.UpdateSlider();
                    break;

                case "CommandNameImp":
                    this.UpdateFirstKnob();
                    this.UpdateSlider();
                    break;

                case "MaxCommand":
                    // The label is updated before UpdateFirstKnob and UpdateSlider reapply the new
                    // bound to the knob and to the track range.
                    this.labelMax.Text = moduleForm.SettingsAnalogOutput["MaxCommand"].Value.ToString();
                    this.UpdateFirstKnob();
                    this.UpdateSlider();
                    break;

                case "MinCommand":
                    this.labelMin.Text = moduleForm.SettingsAnalogOutput["MinCommand"].Value.ToString();
                    this.UpdateFirstKnob();
                    this.UpdateSlider();
                    break;

                case "CommandValue":
                    // Both setters suppress their change events, so mirroring the new value does
                    // not write CommandValue again.
                    this.firstKnobButton.SetValueNoEvent((float)moduleForm.SettingsAnalogOutput["CommandValue"].Value);
                    // Scales by 10 to match the tenths used by UpdateSlider; the int cast
                    // truncates, so 2.35 gives 23.5 and then 23.
                    SetSliderNoEvent((int)((float)moduleForm.SettingsAnalogOutput["CommandValue"].Value * 10));
                    break;

                case "CommandStep":
                    this.UpdateFirstKnob();
                    break;

                case "Frequency":
                    // Updates the first knob whatever the current Function is. In CommandButton
                    // mode that knob shows CommandValue, but the next UpdateFirstKnob resets it.
                    this.firstKnobButton.SetValueNoEvent((float)moduleForm.SettingsAnalogOutput["Frequency"].Value);
                    break;

                case "Amplitude":
                    this.secondKnobButton.SetValueNoEvent((float)moduleForm.SettingsAnalogOutput["Amplitude"].Value);
                    break;

                case "Waveform":
                    this.UpdateDiagram();
                    break;
            }
        }

        #endregion


        #region ------------------ Private Methods -------------------
        /// <summary>
        /// Rebuilds the first knob. It hides the group and resets the range to 0..100, then
        /// reconfigures by Function. For CommandButton it uses the command bounds, step and value,
        /// and shows the group only when ButtonType is Knob. For FunctionGenerator it uses the
        /// Frequency bounds with a step of 1, and always shows the group. Any other Function leaves
        /// the group hidden.
        /// </summary>
        private void UpdateFirstKnob()
        {
            // All three lookups must succeed; if the application, module or module form is
            // missing, the method returns before touching any control.
            LVAnalogOutput instrumentApp = LVAnalogOutput.GetApp();
            if (instrumentApp == null)
                return;

            LVAnalogOutputModule module = instrumentApp.Module;
            if (module == null)
                return;

            LVAnalogOutputModuleForm moduleForm = (LVAnalogOutputModuleForm)module.ModuleForm;
            if (moduleForm == null)
                return;

            // Hiding first means every path that does not call Show leaves the group hidden, so a
            // stale knob never stays visible after a mode change.
            firstKnobGrpBox.Hide();
            this.firstKnobButton.MinValue = 0;
            this.firstKnobButton.MinText = "0";
            this.firstKnobButton.MaxValue = 100;
            this.firstKnobButton.MaxText = "100";

            switch ((FunctionType)moduleForm.SettingsAnalogOutput["Function"].Value)
            {
                case FunctionType.CommandButton:
                    // Command captions come from the shared common resource strings, while the
                    // function-generator captions come from this instrument's own strings.
                    Type ResxType = typeof(RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation.Strings);

                    this.firstKnobButton.MinValue = (float)moduleForm.SettingsAnalogOutput["MinCommand"].Value;
                    this.firstKnobButton.MinText = (moduleForm.SettingsAnalogOutput["MinCommand"].Value).ToString();
                    this.firstKnobButton.MaxValue = (float)moduleForm.SettingsAnalogOutput["MaxCommand"].Value;
                    this.firstKnobButton.MaxText = (moduleForm.SettingsAnalogOutput["MaxCommand"].Value).ToString();
                    this.firstKnobButton.FineStep = (float)moduleForm.SettingsAnalogOutput["CommandStep"].Value;
                    // Setting the value without an event keeps the refresh from writing
                    // CommandValue back through OnFirstKnobButtonMovement.
                    this.firstKnobButton.SetValueNoEvent((float)moduleForm.SettingsAnalogOutput["CommandValue"].Value);

                    switch ((CommandName)moduleForm.SettingsAnalogOutput["CommandName"].Value)
                    {
                        case CommandName.Voltage:
                                LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameVoltage", "Text", null);
                            break;

                        case CommandName.Current:
                                LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameCurrent", "Text", null);
                            break;

                        case CommandName.Speed:
                                LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameSpeed", "Text", null);
                            break;

                        case CommandName.Torque:
                            // Bilingual and Metric both take the metric caption; any other unit
                            // value takes the imperial one.
                            switch (this.unitType)
                            {
                                case LVEmsGlobal.UnitsEnum.Bilingual:
                                case LVEmsGlobal.UnitsEnum.Metric:
                                    LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameTorque", "Text", null);
                                    break;
                                default:
                                    LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameTorqueImp", "Text", null);
                                    break;
                            }
                            break;

                        case CommandName.Frequency:
                                LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameFrequency", "Text", null);
                            break;

                        case CommandName.Ratio:
                                LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameRatio", "Text", null);
                            break;

                        case CommandName.Angle:
                                LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameAngle", "Text", null);
                            break;

                        case CommandName.WindSpeed:
                            switch (this.unitType)
                            {
                                case LVEmsGlobal.UnitsEnum.Bilingual:
                                case LVEmsGlobal.UnitsEnum.Metric:
                                    LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameWindSpeed", "Text", null);
                                    break;
                                default:
                                    LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "AOCmdNameWindSpeedImp", "Text", null);
                                    break;
                            }
                            break;
                    }

                    // In CommandButton mode the knob is shown only for the Knob button type; the
                    // Slider type shows slideGroupBox instead, in the same spot.
                    if ((ButtonType)moduleForm.SettingsAnalogOutput["ButtonType"].Value == ButtonType.Knob)
                    {
                        firstKnobGrpBox.Show();
                    }
                    break;

                case FunctionType.FunctionGenerator:
                    // ResxType was declared in the CommandButton section, but its scope is the
                    // whole switch block, so this section assigns it without declaring it again.
                    ResxType = typeof(RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings);

                    // The frequency knob's limits come from the setting's Bottom and Up bounds
                    // rather than from fixed numbers.
                    this.firstKnobButton.MinValue = (float)moduleForm.SettingsAnalogOutput["Frequency"].Bottom;
                    this.firstKnobButton.MinText = (moduleForm.SettingsAnalogOutput["Frequency"].Bottom).ToString();
                    this.firstKnobButton.MaxValue = (float)moduleForm.SettingsAnalogOutput["Frequency"].Up;
                    this.firstKnobButton.MaxText = (moduleForm.SettingsAnalogOutput["Frequency"].Up).ToString();
                    this.firstKnobButton.FineStep = 1;
                    this.firstKnobButton.SetValueNoEvent((float)moduleForm.SettingsAnalogOutput["Frequency"].Value);

                    LVThreadSafe.SetPropertyFromResKey(firstKnobGrpBox, ResxType, "Frequency", "Text", null);

                    firstKnobGrpBox.Show();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the second knob the same way as the first. It is used only by the function
        /// generator, where it shows Amplitude in steps of 0.1. In every other mode it stays hidden
        /// with the default 0..100 range.
        /// </summary>
        private void UpdateSecondKnob()
        {
            LVAnalogOutput instrumentApp = LVAnalogOutput.GetApp();
            if (instrumentApp == null)
                return;

            LVAnalogOutputModule module = instrumentApp.Module;
            if (module == null)
                return;

            LVAnalogOutputModuleForm moduleForm = (LVAnalogOutputModuleForm)module.ModuleForm;
            if (moduleForm == null)
                return;

            this.secondKnobGrpBox.Hide();
            this.secondKnobButton.MinValue = 0;
            this.secondKnobButton.MinText = "0";
            this.secondKnobButton.MaxValue = 100;
            this.secondKnobButton.MaxText = "100";

            switch ((FunctionType)moduleForm.SettingsAnalogOutput["Function"].Value)
            {
                case FunctionType.CommandButton:
                    break;

                case FunctionType.FunctionGenerator:
                    Type ResxType = typeof(RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings);

                    this.secondKnobButton.MinValue = (float)moduleForm.SettingsAnalogOutput["Amplitude"].Bottom;
                    this.secondKnobButton.MinText = (moduleForm.SettingsAnalogOutput["Amplitude"].Bottom).ToString();
                    this.secondKnobButton.MaxValue = (float)moduleForm.SettingsAnalogOutput["Amplitude"].Up;
                    this.secondKnobButton.MaxText = (moduleForm.SettingsAnalogOutput["Amplitude"].Up).ToString();
                    this.secondKnobButton.FineStep = 0.1f;
                    this.secondKnobButton.SetValueNoEvent((float)moduleForm.SettingsAnalogOutput["Amplitude"].Value);

                    LVThreadSafe.SetPropertyFromResKey(secondKnobGrpBox, ResxType, "Amplitude", "Text", null);

                    this.secondKnobGrpBox.Show();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the slider, which exists only in CommandButton mode with ButtonType Slider. The
        /// track works in tenths: MinCommand -5 and MaxCommand 5 give a range of -50..50, and
        /// CommandValue 1.25 gives position 12.
        /// </summary>
        private void UpdateSlider()
        {
            LVAnalogOutput instrumentApp = LVAnalogOutput.GetApp();
            if (instrumentApp == null)
                return;

            LVAnalogOutputModule module = instrumentApp.Module;
            if (module == null)
                return;

            LVAnalogOutputModuleForm moduleForm = (LVAnalogOutputModuleForm)module.ModuleForm;
            if (moduleForm == null)
                return;

            this.slideGroupBox.Hide();

            switch ((FunctionType)moduleForm.SettingsAnalogOutput["Function"].Value)
            {
                case FunctionType.CommandButton:
                    Type ResxType = typeof(RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation.Strings);

                    // Maximum is set before Minimum. Each int cast truncates toward zero, so
                    // bounds finer than a tenth are rounded toward zero.
                    trackBar.Maximum = (int)((float)moduleForm.SettingsAnalogOutput["MaxCommand"].Value * 10);
                    trackBar.Minimum = (int)((float)moduleForm.SettingsAnalogOutput["MinCommand"].Value * 10);
                    // The value is set after both bounds, so it is checked against the new range;
                    // the no-event setter keeps CommandValue from being written back.
                    SetSliderNoEvent((int)((float)moduleForm.SettingsAnalogOutput["CommandValue"].Value * 10));

                    switch ((CommandName)moduleForm.SettingsAnalogOutput["CommandName"].Value)
                    {
                        case CommandName.Voltage:
                            LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameVoltage", "Text", null);
                            break;

                        case CommandName.Current:
                            LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameCurrent", "Text", null);
                            break;

                        case CommandName.Speed:
                            LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameSpeed", "Text", null);
                            break;

                        case CommandName.Torque:
                            switch (this.unitType)
                            {
                                case LVEmsGlobal.UnitsEnum.Bilingual:
                                case LVEmsGlobal.UnitsEnum.Metric:
                                    LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameTorque", "Text", null);
                                    break;

                                default:
                                    LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameTorqueImp", "Text", null);
                                    break;
                            }
                            break;

                        case CommandName.Frequency:
                            LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameFrequency", "Text", null);
                            break;

                        case CommandName.Ratio:
                            LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameRatio", "Text", null);
                            break;

                        case CommandName.Angle:
                            LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameAngle", "Text", null);
                            break;

                        case CommandName.WindSpeed:
                            switch (this.unitType)
                            {
                                case LVEmsGlobal.UnitsEnum.Bilingual:
                                case LVEmsGlobal.UnitsEnum.Metric:
                                    LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameWindSpeed", "Text", null);
                                    break;
                                default:
                                    LVThreadSafe.SetPropertyFromResKey(slideGroupBox, ResxType, "AOCmdNameWindSpeedImp", "Text", null);
                                    break;
                            }
                            break;


                    }
                    // The group was hidden at the top of the method, so with ButtonType Knob it
                    // stays hidden and the knob group takes its place.
                    if ((ButtonType)moduleForm.SettingsAnalogOutput["ButtonType"].Value == ButtonType.Slider)
                    {
                        this.slideGroupBox.Show();
                    }
                    break;

                case FunctionType.FunctionGenerator:
                    break;
            }
        }


        /// <summary>
        /// Shows the start/stop button and its label only for the function generator; every other
        /// Function leaves both hidden.
        /// </summary>
        private void UpdateStatusButton()
        {
            LVAnalogOutput instrumentApp = LVAnalogOutput.GetApp();
            if (instrumentApp == null)
                return;

            LVAnalogOutputModule module = instrumentApp.Module;
            if (module == null)
                return;

            LVAnalogOutputModuleForm moduleForm = (LVAnalogOutputModuleForm)module.ModuleForm;
            if (moduleForm == null)
                return;

            this.buttonStartStop.Hide();
            this.labelStartStop.Hide();

            switch ((FunctionType)moduleForm.SettingsAnalogOutput["Function"].Value)
            {
                case FunctionType.CommandButton:
                    break;

                case FunctionType.FunctionGenerator:
                    this.buttonStartStop.Show();
                    this.labelStartStop.Show();
                    break;
            }
        }
        #endregion


        #region ------------------ Windows Forms Designer generated code -------------------
        /// <summary>
        /// Builds the controls with their design-time defaults. It wires the knob, slider, button
        /// and Load handlers, and docks the panel at the bottom. The knob ranges and values set
        /// here are placeholders that the Update methods replace. The track bar starts at 0..1000
        /// until UpdateSlider runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.languageProvider = new RaltaLia.Windows.Forms.LVLanguagePropertyProvider(this.components);
            this.labelStartStop = new RaltaLia.Windows.Forms.LVLabel();
            this.firstKnobButton = new RaltaLia.Windows.Forms.LVKnobBtn();
            this.firstKnobGrpBox = new RaltaLia.Windows.Forms.LVGroupBox();
            this.secondKnobGrpBox = new RaltaLia.Windows.Forms.LVGroupBox();
            this.secondKnobButton = new RaltaLia.Windows.Forms.LVKnobBtn();
            this.panelDiagram = new System.Windows.Forms.Panel();
            this.labelSchematic = new System.Windows.Forms.Label();
            this.labelSmallTitle = new System.Windows.Forms.Label();
            this.pictureBoxDiagram = new RaltaLia.Windows.Forms.LVSmoothImage();
            this.labelTitle = new System.Windows.Forms.Label();
            this.buttonStartStop = new System.Windows.Forms.Button();
            this.slideGroupBox = new RaltaLia.Windows.Forms.LVGroupBox();
            this.labelMin = new RaltaLia.Windows.Forms.LVLabel();
            this.labelMax = new RaltaLia.Windows.Forms.LVLabel();
            this.trackBar = new System.Windows.Forms.TrackBar();
            this.firstKnobGrpBox.SuspendLayout();
            this.secondKnobGrpBox.SuspendLayout();
            this.panelDiagram.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDiagram)).BeginInit();
            this.slideGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // labelStartStop
            // 
            this.labelStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelStartStop.Location = new System.Drawing.Point(232, 356);
            this.labelStartStop.Name = "labelStartStop";
            this.labelStartStop.Size = new System.Drawing.Size(84, 13);
            this.labelStartStop.TabIndex = 12;
            this.labelStartStop.Text = "Start/Stop";
            this.labelStartStop.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.languageProvider.SetTranslationID(this.labelStartStop, "StartStop");
            // 
            // firstKnobButton
            // 
            this.firstKnobButton.DragType = RaltaLia.Windows.Forms.DragType.UpDown;
            this.firstKnobButton.FineStep = 1F;
            this.firstKnobButton.Invert = false;
            this.firstKnobButton.Location = new System.Drawing.Point(6, 28);
            this.firstKnobButton.MaxAngle = 330F;
            this.firstKnobButton.MaxText = "100";
            this.firstKnobButton.MaxValue = 100F;
            this.firstKnobButton.MinAngle = 30F;
            this.firstKnobButton.MinText = "0";
            this.firstKnobButton.MinValue = 0F;
            this.firstKnobButton.Name = "firstKnobButton";
            this.firstKnobButton.Radius = 50F;
            this.firstKnobButton.ShowArrows = true;
            this.firstKnobButton.Size = new System.Drawing.Size(95, 136);
            this.firstKnobButton.TabIndex = 3;
            this.firstKnobButton.TextFont = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.firstKnobButton.ThickMarkDegre = 30F;
            this.firstKnobButton.ThickMarkVisible = true;
            this.firstKnobButton.Value = 50F;
            this.firstKnobButton.ValueChanged += new RaltaLia.Windows.Forms.KnobButtonChanged(this.OnFirstKnobButtonMovement);
            // 
            // firstKnobGrpBox
            // 
            this.firstKnobGrpBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.firstKnobGrpBox.Controls.Add(this.firstKnobButton);
            this.firstKnobGrpBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.firstKnobGrpBox.Location = new System.Drawing.Point(12, 303);
            this.firstKnobGrpBox.Name = "firstKnobGrpBox";
            this.firstKnobGrpBox.Size = new System.Drawing.Size(105, 170);
            this.firstKnobGrpBox.TabIndex = 5;
            this.firstKnobGrpBox.TabStop = false;
            this.firstKnobGrpBox.Text = "Duty Cycle";
            // 
            // secondKnobGrpBox
            // 
            this.secondKnobGrpBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.secondKnobGrpBox.Controls.Add(this.secondKnobButton);
            this.secondKnobGrpBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.secondKnobGrpBox.Location = new System.Drawing.Point(123, 303);
            this.secondKnobGrpBox.Name = "secondKnobGrpBox";
            this.secondKnobGrpBox.Size = new System.Drawing.Size(105, 170);
            this.secondKnobGrpBox.TabIndex = 6;
            this.secondKnobGrpBox.TabStop = false;
            this.secondKnobGrpBox.Text = "Switching Frequency";
            // 
            // secondKnobButton
            // 
            this.secondKnobButton.DragType = RaltaLia.Windows.Forms.DragType.UpDown;
            this.secondKnobButton.FineStep = 100F;
            this.secondKnobButton.ForeColor = System.Drawing.Color.White;
            this.secondKnobButton.Invert = false;
            this.secondKnobButton.Location = new System.Drawing.Point(6, 28);
            this.secondKnobButton.MaxAngle = 330F;
            this.secondKnobButton.MaxText = "20000";
            this.secondKnobButton.MaxValue = 20000F;
            this.secondKnobButton.MinAngle = 30F;
            this.secondKnobButton.MinText = "100";
            this.secondKnobButton.MinValue = 100F;
            this.secondKnobButton.Name = "secondKnobButton";
            this.secondKnobButton.Radius = 50F;
            this.secondKnobButton.ShowArrows = true;
            this.mHelpProvider.SetShowHelp(this.secondKnobButton, false);
            this.secondKnobButton.Size = new System.Drawing.Size(95, 136);
            this.secondKnobButton.TabIndex = 3;

            this.secondKnobButton.TextFont = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.secondKnobButton.ThickMarkDegre = 30F;
            this.secondKnobButton.ThickMarkVisible = true;
            this.secondKnobButton.Value = 10000F;
            this.secondKnobButton.ValueChanged += new RaltaLia.Windows.Forms.KnobButtonChanged(this.OnSecondKnobButtonMovement);
            // 
            // panelDiagram
            // 
            this.panelDiagram.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
            this.panelDiagram.BackColor = System.Drawing.Color.White;
            this.panelDiagram.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelDiagram.Controls.Add(this.labelSchematic);
            this.panelDiagram.Controls.Add(this.labelSmallTitle);
            this.panelDiagram.Controls.Add(this.pictureBoxDiagram);
            this.panelDiagram.Controls.Add(this.labelTitle);
            this.panelDiagram.Location = new System.Drawing.Point(0, 0);
            this.panelDiagram.Name = "panelDiagram";
            this.panelDiagram.Size = new System.Drawing.Size(604, 297);
            this.panelDiagram.TabIndex = 9;
            // 
            // labelSchematic
            // 
            this.labelSchematic.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSchematic.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSchematic.Location = new System.Drawing.Point(12, 57);
            this.labelSchematic.Name = "labelSchematic";
            this.labelSchematic.Size = new System.Drawing.Size(576, 18);
            this.labelSchematic.TabIndex = 4;
            this.labelSchematic.Text = "Schematic diagram";
            this.labelSchematic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelSmallTitle
            // 
            this.labelSmallTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSmallTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSmallTitle.Location = new System.Drawing.Point(3, 35);
            this.labelSmallTitle.Name = "labelSmallTitle";
            this.labelSmallTitle.Size = new System.Drawing.Size(594, 20);
            this.labelSmallTitle.TabIndex = 3;
            this.labelSmallTitle.Text = "SMALL TITLE";
            this.labelSmallTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBoxDiagram
            // 
            this.pictureBoxDiagram.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
            this.pictureBoxDiagram.Location = new System.Drawing.Point(3, 78);
            this.pictureBoxDiagram.Name = "pictureBoxDiagram";
            this.pictureBoxDiagram.Size = new System.Drawing.Size(594, 179);
            this.pictureBoxDiagram.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxDiagram.TabIndex = 1;
            this.pictureBoxDiagram.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTitle.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(3, 9);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(594, 26);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "TITLE";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonStartStop
            // 
            this.buttonStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonStartStop.BackColor = System.Drawing.SystemColors.Control;
            this.buttonStartStop.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStartStop.Location = new System.Drawing.Point(254, 372);
            this.buttonStartStop.Name = "buttonStartStop";
            this.buttonStartStop.Size = new System.Drawing.Size(41, 41);
            this.buttonStartStop.TabIndex = 11;
            this.buttonStartStop.UseVisualStyleBackColor = true;
            this.buttonStartStop.Click += new System.EventHandler(this.OnButtonStartStop);
            // 
            // slideGroupBox
            // 
            this.slideGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.slideGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.slideGroupBox.Controls.Add(this.labelMin);
            this.slideGroupBox.Controls.Add(this.labelMax);
            this.slideGroupBox.Controls.Add(this.trackBar);
            this.slideGroupBox.Location = new System.Drawing.Point(334, 303);
            this.slideGroupBox.Margin = new System.Windows.Forms.Padding(0);
            this.slideGroupBox.Name = "slideGroupBox";
            this.slideGroupBox.Padding = new System.Windows.Forms.Padding(0);
            this.slideGroupBox.Size = new System.Drawing.Size(120, 173);
            this.slideGroupBox.TabIndex = 13;
            this.slideGroupBox.TabStop = false;
            this.slideGroupBox.Text = "Title tres long qui depasse les limites";
            // 
            // labelMin
            // 
            this.labelMin.Location = new System.Drawing.Point(3, 131);
            this.labelMin.Name = "labelMin";
            this.labelMin.Size = new System.Drawing.Size(47, 13);
            this.labelMin.TabIndex = 2;
            this.labelMin.Text = "lvLabel1";
            this.labelMin.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelMax
            // 
            this.labelMax.Location = new System.Drawing.Point(3, 34);
            this.labelMax.Name = "labelMax";
            this.labelMax.Size = new System.Drawing.Size(47, 13);
            this.labelMax.TabIndex = 1;
            this.labelMax.Text = "lvLabel1";
            this.labelMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // trackBar
            // 
            this.trackBar.Location = new System.Drawing.Point(46, 30);
            this.trackBar.Maximum = 1000;
            this.trackBar.Name = "trackBar";
            this.trackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBar.Size = new System.Drawing.Size(45, 124);
            this.trackBar.TabIndex = 0;
            this.trackBar.TickFrequency = 10;
            this.trackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackBar.ValueChanged += new System.EventHandler(this.OnSliderValueChanged);
            // 
            // LVAnalogOutputGraphicPanel
            // 
            this.AllowEndUserDocking = false;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(604, 485);
            this.CloseButton = false;
            this.ControlBox = false;
            this.Controls.Add(this.slideGroupBox);
            this.Controls.Add(this.labelStartStop);
            this.Controls.Add(this.buttonStartStop);
            this.Controls.Add(this.panelDiagram);
            this.Controls.Add(this.secondKnobGrpBox);
            this.Controls.Add(this.firstKnobGrpBox);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LVAnalogOutputGraphicPanel";
            this.mHelpProvider.SetShowHelp(this, true);
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.OnLoad);
            this.firstKnobGrpBox.ResumeLayout(false);
            this.secondKnobGrpBox.ResumeLayout(false);
            this.panelDiagram.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDiagram)).EndInit();
            this.slideGroupBox.ResumeLayout(false);
            this.slideGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
