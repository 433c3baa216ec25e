/*
 * Hosts the analog-output form inside a module control and links it to an acquisition service
 * reached over .NET Remoting on the local machine. The expected order is construction, then
 * Initialize to create the form, then SetModule9063Index, then StartThreads. The client created
 * there calls back into InitializeData to build a data provider for that index. Settings transfer
 * in either direction is handed to LVAnalogOutputHelper.
 */
namespace RaltaLia.Instruments.LVAnalogOutput
{
    using RaltaLia;
    using RaltaLia.Acq;
    using RaltaLia.AcqInterfaces;
    using RaltaLia.Instruments;
    using RaltaLia.LVDacEms.LVEmsCommon;
    using RaltaLia.LVEmsCommon;
    using System;
    using System.Runtime.Remoting;

    public class LVAnalogOutputModule : LVModule, IInitializable
    {
        protected LVAnalogOutputModuleForm moduleForm;
        protected IntPtr mParentWindow;
        private IAcqClient acqClient;
        /// <summary>
        /// Stays -1 until SetModule9063Index is called; InitializeData passes it to the factory as
        /// it is.
        /// </summary>
        private int module9063Index = -1;

        public LVAnalogOutputModule(IntPtr hParent, LVAnalogOutputSettings settings, int port)
        {
            this.mParentWindow = hParent;
            this.mAcqFactory = (IFactory)Activator.GetObject(typeof(IFactory), "tcp://localhost:" + port + "/LVDacEmsAcq.rem");
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public virtual int Initialize()
        {
            // The form exists only after this runs, so reading SettingsPanel before Initialize
            // dereferences a null field.
            base.Controls.Add(this.moduleForm = new LVAnalogOutputModuleForm(this.mParentWindow));
            return 0;
        }

        public virtual void OnSettingsChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// The helper finds the form through the application's MainForm, not through this module's
        /// own moduleForm field.
        /// </summary>
        public void GetSettings(ref LVAnalogOutputSerializable analogOutputSerialize, LVAnalogOutputSettings settings)
        {
            new LVAnalogOutputHelper(ref analogOutputSerialize);
        }

        public void SetSettings(LVAnalogOutputSerializable analogOutputDeserialize, LVAnalogOutputSettings settings)
        {
            new LVAnalogOutputHelper(analogOutputDeserialize);
        }

        public LVAnalogOutputSettingsPanel SettingsPanel
        {
            get
            {
                return this.moduleForm.AnalogOutputSettingsPanel;
            }
        }

        public override void StartInstrument(Type instrument)
        {
        }

        public void StartThreads()
        {
            // The client gets InitializeData and UpdateData as callbacks and its thread is resumed
            // right away, so the index should be set before this call.
            this.acqClient = new LVAcqClient(new InitializeAcq(this.InitializeData), new UpdateData(this.UpdateData));
            ((LVAcqClient)this.acqClient).ResumeThread();
        }

        public void SetModule9063Index(int index)
        {
            this.module9063Index = index;
        }

        protected override void InitializeAcq()
        {
        }

        protected IAcqDataProvider InitializeData()
        {
            LVAnalogOutput app = (LVAnalogOutput)LVApp.GetApp(typeof(LVAnalogOutput));
            LVBasicAcqDataProvider data = null;
            IFactory factory = app.AcqFactory;

            // Uses the factory held by the application object, not the proxy built in this
            // module's constructor; one provider is created per module index.
            data = (LVBasicAcqDataProvider)factory.CreateMultiInstance(typeof(LVBasicAcqDataProvider), module9063Index, (object[])null);
            data.InitDataReception(typeof(LVAnalogOutputData), module9063Index, 1);
            return data;
        }

        protected void UpdateData(LVAcqData[] aData)
        {
        }

        protected override void InitRemotingRelationship(Type[] types, string knownInstrumentName, string channelUri)
        {
        }

        protected override void OnInstrumentClosing(LVInstrumentEventArgs e)
        {
        }

        protected override void OnInstrumentLoaded(LVInstrumentEventArgs e)
        {
        }
    }
}
