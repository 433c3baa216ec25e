/*
 * Runs an analog output instrument as its own process. Main builds and initializes the module from
 * command-line arguments, or from fixed defaults, and then builds the instrument. The instrument
 * opens a TCP remoting channel on the module's client port and publishes LVAnalogOutputFactory as
 * a singleton. It wraps the module's form: when the form loads it raises Loaded, and when the form
 * closes it raises SavingState, then Closing, and then disposes itself and the module. GetApp
 * finds the running instance through a static type field, so the constructor must run before
 * factory or proxy calls use it.
 */
namespace RaltaLia.Instruments.LVAnalogOutput
{
	using RaltaLia.Acq;
	using RaltaLia.AcqInterfaces;
	using RaltaLia.Common;
	using RaltaLia.Localization;
	using RaltaLia.LVDacEms.LVEmsCommon;
	using RaltaLia.LVDacEms.Acq;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.Serialization.Formatters;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Tcp;
	using System.Threading;
	using System.Windows.Forms;
	using WeifenLuo.WinFormsUI.Docking;

	public class LVAnalogOutput : LVInstrument, IInstrument, IDisposable, ISavingStateInstrument
	{
		protected LVAnalogOutputModule module;
		protected LVAppSettings appSettings;
		/// <summary>
		/// Set by the constructor to the runtime type so GetApp can look up the registered
		/// instance; being static, the last instance constructed decides it.
		/// </summary>
		protected static Type analogOutputType;
		
		/// <summary>
		/// The base gets a remoting proxy for IFactory at uri. The service is registered before the
		/// form events are hooked, and analogOutputIndex is pushed onto the form so Loaded and
		/// Closing arguments can carry it.
		/// </summary>
		public LVAnalogOutput(LVAnalogOutputModule analogOutputModule, string uri, string ahMainWnd, int analogOutputIndex)
				  : base((RaltaLia.AcqInterfaces.IFactory)Activator.GetObject(typeof(RaltaLia.AcqInterfaces.IFactory), uri), ahMainWnd)
		{
			InitRemoteService(typeof(LVAnalogOutput), typeof(LVAnalogOutputFactory), analogOutputModule.ClientPort);
		    mMainForm = analogOutputModule.ModuleForm;
			((LVAnalogOutputModuleForm)mMainForm).AnalogOutputIndex = analogOutputIndex;
			module = analogOutputModule;
			analogOutputType = GetType();
			mSettings = new LVAppSettings();
			mMainForm.Closed += OnMainFormClosing;
			mMainForm.Load += OnMainFormLoading;
		}
		
		/// <summary>
		/// Handlers are removed first so the form stops calling into this instance, then the module
		/// is disposed before the base.
		/// </summary>
		public override void Dispose()
		{
			mMainForm.Closed -= OnMainFormClosing;
			mMainForm.Load -= OnMainFormLoading;
			module.Dispose();
			base.Dispose();
		}
		
		public static new LVAnalogOutput GetApp()
		{
			return (LVAnalogOutput)LVApp.GetApp(analogOutputType);
		}

		// Public access to module
		public RaltaLia.AcqInterfaces.IFactory AcqFactory
		{
			get { return mAcqFactory; }
		}

		public LVAnalogOutputModule Module
		{
			get { return module; }
		}

		public void OnSettingsChanged(object sender, EventArgs e)
		{
		}
		
		public void run()
		{
			Application.Run(mMainForm);
		}

		public event InstrumentClosingHandler Closing;
		public event InstrumentLoadedHandler Loaded; 
		public event InstrumentAskingHandler AskingData;
		public event InstrumentSavingStateHandler SavingState; 

		public void AskData()
		{
			if (AskingData != null)
			{
				AskingData(new LVInstrumentEventArgs(this));
			}
		}
		
		
		/// <summary>
		/// Registers a TCP channel named after the instrument type on portNumber, with binary
		/// formatting on both sides, then exposes the factory type as a singleton at
		/// "&lt;FactoryName&gt;.rem". RegisterChannel throws if a channel with that name is already
		/// registered, so this can run only once per process.
		/// </summary>
		private static void InitRemoteService(Type instrumentType, Type instrumentFactoryType, Int32 portNumber)
		{
			string name = instrumentType.FullName + ".Channel";

			IDictionary props = new Hashtable();
			props["name"] = name;
			props["port"] = portNumber;
			// The TCP channel accepts connections from the local machine only.
			props["rejectRemoteRequests"] = true;

			BinaryServerFormatterSinkProvider p = new BinaryServerFormatterSinkProvider();
            p.TypeFilterLevel = TypeFilterLevel.Full;
            IChannel chan = new TcpChannel(props, new BinaryClientFormatterSinkProvider(), p);

			ChannelServices.RegisterChannel(chan, false);
			RemotingConfiguration.RegisterWellKnownServiceType(instrumentFactoryType, instrumentFactoryType.Name + ".rem", WellKnownObjectMode.Singleton);
		}

		private void OnMainFormLoading(object sender, EventArgs e)
		{
			//calls OnLoaded of Module - Must do it here because we should wait for the Load event so that the client components can handle the event. Otherwise, they would have become deaf to the event.
		    int cnt = 0;
		    // Waits up to about one second (10 rounds of 100 ms, pumping messages between rounds)
		    // for a subscriber; if none appears, Loaded is never raised.
		    while (this.Loaded == null && cnt < 10)
		    {
		        Application.DoEvents();
                System.Threading.Thread.Sleep(100);
		        cnt += 1;
		    }

		    if (this.Loaded != null)
			{
				this.Loaded(new LVInstrumentEventArgs(this, ((LVAnalogOutputModuleForm) mMainForm).AnalogOutputIndex));
			}
		}		
		
		private void OnMainFormClosing(object sender, EventArgs e)
		{
			// State is captured before Closing is raised and before Dispose releases the module.
			SaveState();
			// to perform save at closing

			if (Closing != null)
			{
				Closing(new LVInstrumentEventArgs(this, ((LVAnalogOutputModuleForm) mMainForm).AnalogOutputIndex));
			}
			this.Dispose(); // To stop and kill threads etc
		}
		
		/// <summary>
		/// A snapshot is built only when someone is subscribed: the module copies the form's
		/// current settings into a new serializable object, which is sent with its type and the
		/// output index.
		/// </summary>
		private void SaveState()
		{
			if (SavingState != null)
			{
				var analogOutputModule = LVAnalogOutput.GetApp().Module;
				var analogOutputModuleForm = (LVAnalogOutputModuleForm) analogOutputModule.ModuleForm;
				var analogOutputSettings = analogOutputModuleForm.SettingsAnalogOutput;
				LVAnalogOutputSerializable analogOutputSerialize = new LVAnalogOutputSerializable();
				analogOutputModule.GetSettings(ref analogOutputSerialize, analogOutputSettings);
				SavingState(new LVSavedStateEventArgs(analogOutputSerialize, analogOutputSerialize.GetType(), analogOutputModuleForm.AnalogOutputIndex));
			}
		}
		
		/// <summary>
		/// Arguments are args[0] the acquisition URI (its port also goes to the module), args[1] a
		/// window handle as an integer, args[2] the client port, and optionally args[3] the output
		/// index and args[4] the module9063 index, both defaulting to 0. With fewer than three
		/// arguments, fixed ports and a localhost URI are used.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			LVLanguage.InitializeResourceManager(); // Must be done first thing
			Application.EnableVisualStyles();


			LVAnalogOutput analogOutput;
			LVAnalogOutputModule analogOutputModule;

			int acqInterfacePortNumber;
			int clientPortNumber;
			if (args.Length >= 3)
			{
				acqInterfacePortNumber = RaltaLia.Net.LVTcpBase.ParseURIPort(args[0]);
				clientPortNumber = int.Parse(args[2]);
				analogOutputModule = new LVAnalogOutputModule((IntPtr) Convert.ToInt32(args[1]), new LVAnalogOutputSettings(), acqInterfacePortNumber);
				analogOutputModule.ClientPort = clientPortNumber;
				analogOutputModule.Initialize();
				// args[1] is passed again as a string for the base's main-window parameter.
				analogOutput = new LVAnalogOutput(analogOutputModule, args[0], args[1], args.Length > 3 ? System.Convert.ToInt32(args[3]) : 0);			
			}
			else
			{
				analogOutputModule = new LVAnalogOutputModule((IntPtr) 0, new LVAnalogOutputSettings(), 9205);
				analogOutputModule.Initialize();
				analogOutput = new LVAnalogOutput(analogOutputModule, "tcp://localhost:" + 
					9165.ToString() + "/LVDacEmsAcq.rem", "", 0);
			}
			int module9063Index = args.Length > 4 ? Convert.ToInt32(args[4]) : 0;
			((LVAnalogOutputModuleForm)analogOutputModule.ModuleForm).SetModule9063Index(module9063Index);
			analogOutputModule.SetModule9063Index(module9063Index);

			// In OneModule connection mode the form is shown in the taskbar.
			LVEmsDaiController controller = (LVEmsDaiController) analogOutputModule.AcqFactory.GetMultiInstanceOf(typeof (IEmsDaiController), module9063Index);
			if (controller.GetConnectionMode() == ModuleConnectionMode.OneModule)
			{
				analogOutputModule.ModuleForm.ShowInTaskbar = true;
			}

			// Blocks in the form's message loop until the form closes.
			analogOutput.run();
		}
	}
}
