/*
 * Shows one shared LVAnalogOutputSettings object in a PropertyGrid docked on the right and keeps
 * the grid current. The constructor subscribes to the SettingsChanged event of the setting behind
 * each writable property, so any change repaints the grid. A language change goes through
 * OnTranslate, which rebuilds the command name before refreshing.
 */
namespace RaltaLia.Instruments.LVAnalogOutput
{
    using System;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;
    using RaltaLia.Localization;
    using RaltaLia.Settings;
    using WeifenLuo.WinFormsUI.Docking;

    /// <summary>
    /// The settings grid, refreshed on each setting change and on a language change.
    /// </summary>
    public class LVAnalogOutputSettingsPanel : DockContent, ITranslatableContainer
    {
        private System.ComponentModel.IContainer components;
        private RaltaLia.Windows.Forms.LVLanguagePropertyProvider languageProvider;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private readonly LVAnalogOutputSettings settings;

        public LVAnalogOutputSettingsPanel(LVAnalogOutputSettings settings)
        {
            InitializeComponent();
            this.settings = settings;
            this.propertyGrid.SelectedObject = settings;
            foreach (PropertyInfo property in settings.GetType().GetProperties())
            {
                // The index-parameter check leaves out the indexer used on the next line, which
                // reflection also lists as a property.
                if (property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    settings[property.Name].SettingsChanged += this.OnSettingsChanged;
                }
            }
            LVLanguage.LanguagePropertyProviderHashtable.Add(this, languageProvider);
        }

        public ResourceManager GetRessMgr()
        {
            return LVLanguage.GetTranslateResManager(Assembly.GetExecutingAssembly());
        }

        public override void OnTranslate(object paramSender, EventArgs paramEvent)
        {
            base.OnTranslate(paramSender, paramEvent);
            // The command name is updated before the refresh so the grid shows it in the new
            // language.
            this.settings.UpdateCommandName();
            this.Refresh();
        }

        /// <summary>
        /// Lists the settings again, as they are now visible and named.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // PropertyGrid.Refresh re-reads the selected object's properties, which repainting the
            // form alone does not do.
            this.propertyGrid.Refresh();
        }

        private void OnSettingsChanged(object sender, SettingEventArgs args)
        {
            this.Refresh();
        }

        #region ------------------ Windows Forms Designer generated code -------------------
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.languageProvider = new RaltaLia.Windows.Forms.LVLanguagePropertyProvider(this.components);
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ToolbarVisible = false;
            this.propertyGrid.TabIndex = 0;
            // 
            // LVAnalogOutputSettingsPanel
            // 
            this.AllowEndUserDocking = false;
            this.ClientSize = new System.Drawing.Size(300, 485);
            this.CloseButton = false;
            this.ControlBox = false;
            this.Controls.Add(this.propertyGrid);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LVAnalogOutputSettingsPanel";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockRight;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
