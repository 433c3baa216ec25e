// Stand-in for the maker's docking library (WeifenLuo.WinFormsUI.Docking), written from its callers:
// a DockPanel holds each content as a child form, docked by its ShowHint.
using System;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    [Flags]
    public enum DockAreas { Float = 1, DockLeft = 2, DockRight = 4, DockTop = 8, DockBottom = 16, Document = 32 }

    public enum DockState { Unknown, Float, DockTop, DockLeft, DockBottom, DockRight, Document, Hidden }

    public class DockPanel : Panel
    {
    }

    public class DockContent : Form
    {
        protected HelpProvider mHelpProvider = new HelpProvider();

        public bool AllowEndUserDocking { get; set; }
        public bool CloseButton { get; set; }
        public DockAreas DockAreas { get; set; }
        public DockState ShowHint { get; set; }

        /// <summary>Re-translates the content after a language change.</summary>
        public virtual void OnTranslate(object sender, EventArgs e)
        {
        }

        public void Show(DockPanel panel)
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            switch (ShowHint)
            {
                case DockState.DockTop: Dock = DockStyle.Top; break;
                case DockState.DockLeft: Dock = DockStyle.Left; break;
                case DockState.DockBottom: Dock = DockStyle.Bottom; break;
                case DockState.DockRight: Dock = DockStyle.Right; break;
                default: Dock = DockStyle.Fill; break;
            }
            panel.Controls.Add(this);
            // Docking runs from the back of the z-order: a filling content goes last.
            if (Dock == DockStyle.Fill)
                BringToFront();
            else
                SendToBack();
            Show();
        }
    }
}
