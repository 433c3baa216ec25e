namespace RaltaLia.Instruments.LVAnalogOutput
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using RaltaLia.LVDacEms.LVEmsCommon;
    using RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;
    using RaltaLia.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;
    using Strings = RaltaLia.Instruments.LVAnalogOutput.Resources.Translation.Strings;

    /// <summary>
    /// The instrument's main window: owns the settings and shows the graphic panel and the
    /// settings panel in its dock panel.
    /// </summary>
    public class LVAnalogOutputModuleForm : Form
    {
        private IntPtr parentWindow;
        private int analogOutputIndex;
        private LVEmsGlobal.ConnectionState connectionState = LVEmsGlobal.ConnectionState.Disconnected;
        private readonly LVAnalogOutputSettings settingsAnalogOutput = new LVAnalogOutputSettings();
        private DockPanel dockPanel;
        private LVAnalogOutputGraphicPanel graphicPanel;
        private LVAnalogOutputSettingsPanel analogOutputSettingsPanel;
        private LVLabel labelConnection;

        public LVAnalogOutputModuleForm(IntPtr parent)
        {
            this.parentWindow = parent;
            InitializeComponent();
            this.graphicPanel.Show(this.dockPanel);
            this.analogOutputSettingsPanel.Show(this.dockPanel);
        }

        public int AnalogOutputIndex
        {
            get { return this.analogOutputIndex; }
            set
            {
                this.analogOutputIndex = value;
                this.Text = Strings.AnalogOutput + " " + (value + 1);
            }
        }

        public LVAnalogOutputSettings SettingsAnalogOutput
        {
            get { return this.settingsAnalogOutput; }
        }

        public LVAnalogOutputSettingsPanel AnalogOutputSettingsPanel
        {
            get { return this.analogOutputSettingsPanel; }
        }

        public void SetModule9063Index(int index)
        {
            this.settingsAnalogOutput.SetModule9063Index(index);
        }

        /// <summary>
        /// Lets go of the host's window before the form closes.
        /// </summary>
        public void releaseParent()
        {
            this.parentWindow = IntPtr.Zero;
        }

        public void UnitsChanged(LVEmsGlobal.UnitsEnum units)
        {
            this.settingsAnalogOutput.UnitsChanged(units);
            this.graphicPanel.UnitsChanged(units);
            this.analogOutputSettingsPanel.Refresh();
        }

        /// <summary>
        /// The instrument's name, the window's title and each setting the settings panel shows,
        /// as display name and value.
        /// </summary>
        public void GetTableSetting(ref string instrument, ref string instrumentName, ref ArrayList setting)
        {
            instrument = "LVAnalogOutput" + (this.analogOutputIndex + 1);
            instrumentName = this.Text;
            setting = new ArrayList();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this.settingsAnalogOutput))
            {
                setting.Add(this.TableEntry(property));
            }
        }

        /// <summary>
        /// The present output: the command value in DC; the waveform, frequency, amplitude and
        /// status for a shape.
        /// </summary>
        public void GetTableData(ref ArrayList data)
        {
            string[] names = (FunctionType)this.settingsAnalogOutput["Function"].Value == FunctionType.DC
                ? new string[] { "CommandValue" }
                : new string[] { "Waveform", "Frequency", "Amplitude", "Status" };
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.settingsAnalogOutput);
            data = new ArrayList();
            foreach (string name in names)
            {
                data.Add(this.TableEntry(properties[name]));
            }
        }

        /// <summary>
        /// A setting's display name and its value as the settings panel shows it.
        /// </summary>
        private string[] TableEntry(PropertyDescriptor property)
        {
            return new string[] { property.DisplayName, property.Converter.ConvertToString(property.GetValue(this.settingsAnalogOutput)) };
        }

        /// <summary>
        /// Called by the host off the UI thread.
        /// </summary>
        public void SetConnectionState(string serialNumber, LVEmsGlobal.ConnectionState state)
        {
            this.connectionState = state;
            LVThreadSafe.SetProperty(this.labelConnection, "Text", serialNumber + ": " + state);
        }

        public LVEmsGlobal.ConnectionState GetConnectionState()
        {
            return this.connectionState;
        }

        /// <summary>
        /// Brings the panels and the device in line with the settings before the instrument
        /// tells the host it is loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.UnitsChanged(this.settingsAnalogOutput.Units);
            this.graphicPanel.UpdateDiagram();
            this.settingsAnalogOutput.WriteAllSettings();
            base.OnLoad(e);
        }

        #region ------------------ Windows Forms Designer generated code -------------------
        private void InitializeComponent()
        {
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.graphicPanel = new RaltaLia.Instruments.LVAnalogOutput.LVAnalogOutputGraphicPanel();
            this.analogOutputSettingsPanel = new RaltaLia.Instruments.LVAnalogOutput.LVAnalogOutputSettingsPanel(this.settingsAnalogOutput);
            this.labelConnection = new RaltaLia.Windows.Forms.LVLabel();
            this.SuspendLayout();
            // 
            // dockPanel
            // 
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.TabIndex = 0;
            // 
            // labelConnection
            // 
            this.labelConnection.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelConnection.Name = "labelConnection";
            this.labelConnection.Size = new System.Drawing.Size(904, 20);
            this.labelConnection.TabIndex = 1;
            this.labelConnection.Text = "";
            // 
            // LVAnalogOutputModuleForm
            // 
            this.ClientSize = new System.Drawing.Size(904, 505);
            this.Controls.Add(this.dockPanel);
            this.Controls.Add(this.labelConnection);
            this.Name = "LVAnalogOutputModuleForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
