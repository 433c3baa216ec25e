/*
 * Answers remote requests for the analog output instrument. The singleton factory returns either
 * the running instrument or a proxy around its main form, chosen by the requested interface's
 * short name. The proxy forwards calls to LVAnalogOutputModuleForm and uses Invoke to move
 * UI-touching calls onto the form's thread. Settings are read and written through the running
 * instrument's module, using the form's own settings object.
 */
namespace RaltaLia.Instruments.LVAnalogOutput
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using RaltaLia.Localization;
	using RaltaLia.LVDacEms.LVEmsCommon;
	using RaltaLia.LVDacEms.Acq;

	public class LVAnalogOutputFactory: LVAppFactory
	{
		public LVAnalogOutputFactory()
			:base()
		{
		}

		/// <summary>
		/// Matching is by Name only, so the namespace is ignored. IWindowsFormProxy yields null
		/// when there is no main form, and any other interface throws with a message naming the
		/// type and this factory.
		/// </summary>
		public override object CreateInstance(Type interfaceType, object[] args)
		{
			string interfaceName = interfaceType.Name;
			object returnedObj = null;
			Form mainForm;
			switch (interfaceName)
			{
				case "IInstrument":
					returnedObj = LVApp.GetApp(typeof(LVAnalogOutput));
					break;
				case "IWindowsFormProxy":
					mainForm = LVAnalogOutput.GetApp().MainForm;
					if (mainForm != null)
					{
						returnedObj = new LVAnalogOutputFormProxy(mainForm);
					}
					break;
				default:
					throw new Exception("Le type " + interfaceType.FullName + " n'est pas connu de " + this.GetType().FullName);
			}
			return returnedObj;
		}
	}
	
	class LVAnalogOutputFormProxy : LVAppFormProxy
	{
		public LVAnalogOutputFormProxy(Form f)
			: base(f)
		{}
		
		/// <summary>
		/// The index is cached before closing so GetIndex can still return it after the form is
		/// gone.
		/// </summary>
		public override void Close()
		{
			instrumentIndex = ((LVAnalogOutputModuleForm)mInstrumentMainForm).AnalogOutputIndex;
			((LVAnalogOutputModuleForm) mInstrumentMainForm).releaseParent();
			this.mInstrumentMainForm.Close();
		}
		
		/// <summary>
		/// Re-enters itself on the UI thread. Once closing has started, nothing is changed;
		/// otherwise the language is also stored as Settings[0].
		/// </summary>
		public override void SetLanguage(string language)
		{
			if (this.mInstrumentMainForm.InvokeRequired)
			{
				this.mInstrumentMainForm.Invoke(new SetLanguageGoodThread(this.SetLanguage), language);
				return;
			}
			
			if (!mInstrumentIsClosing) // Doesn't need to set language if already called Closing
			{
				LVLanguage.SetLanguage(language);
				LVAnalogOutput.GetApp().Settings[0].Value = language; // Language is the first setting
			}
		}

		/// <summary>
		/// After Invoke the values are copied back from argsArray, because the delegate call writes
		/// the ref results into that array rather than into these parameters.
		/// </summary>
		public override void GetTableSetting(ref string instrument, ref string instrumentName, ref ArrayList setting)
		{
			if (this.mInstrumentMainForm.InvokeRequired)
			{
				object[] argsArray = new object[3];
				argsArray[0] = instrument;
				argsArray[1] = instrumentName;
				argsArray[2] = setting;
				this.mInstrumentMainForm.Invoke(new GetTableSettingThreadSafe(this.GetTableSetting), argsArray);
				instrument = (string)argsArray[0];
				instrumentName = (string)argsArray[1];
				setting = (ArrayList)argsArray[2];
				return;
            }

			((LVAnalogOutputModuleForm)mInstrumentMainForm).GetTableSetting(ref instrument, ref instrumentName, ref setting);
		}

		/// <summary>
		/// Same pattern as GetTableSetting: the ref result comes back through argsArray[0].
		/// </summary>
		public override void GetTableData(ref ArrayList data)
		{
			if (this.mInstrumentMainForm.InvokeRequired)
			{
				// Invoke un delegate pour faire executer le code par le bon thread
				object[] argsArray = new object[1];
				argsArray[0] = data;
				this.mInstrumentMainForm.Invoke(new GetTableDataThreadSafe(this.GetTableData), argsArray);
				data = (ArrayList)argsArray[0];
				return;
			}

			((LVAnalogOutputModuleForm)mInstrumentMainForm).GetTableData(ref data);
		}
		
		/// <summary>
		/// Builds a fresh serializable snapshot from the form's settings object.
		/// </summary>
		public override IEmsSerializable GetSettings()
		{
			LVAnalogOutputModule m = LVAnalogOutput.GetApp().Module;
			LVAnalogOutputSerializable s = new LVAnalogOutputSerializable();

			LVAnalogOutputSettings analogSettings = ((LVAnalogOutputModuleForm)mInstrumentMainForm).SettingsAnalogOutput; // To avoid getting LVAnalogOutputSettings from app

			m.GetSettings(ref s, analogSettings);
			return s;
		}

		public override void SetSettings(IEmsSerializable analogOutputDeserialize, string daiVersion)
		{
			LVAnalogOutputModule m = LVAnalogOutput.GetApp().Module;
			LVAnalogOutputSettings analogSettings = ((LVAnalogOutputModuleForm)mInstrumentMainForm).SettingsAnalogOutput; // To avoid getting LVAnalogOutputSettings from app
			// The cast throws if a different IEmsSerializable implementation is passed.
			m.SetSettings((LVAnalogOutputSerializable) analogOutputDeserialize, analogSettings);
		}
		
		public override int GetIndex()
		{
		    // While instrumentIndex is -1 the index is read live from the form; after Close it
		    // comes from the cached value.
		    return instrumentIndex == -1 ? ((LVAnalogOutputModuleForm) mInstrumentMainForm).AnalogOutputIndex : instrumentIndex;
		}

		public override void UnitsChanged(int unitsType)
		{
			if (this.mInstrumentMainForm.InvokeRequired)
			{
				this.mInstrumentMainForm.Invoke(new UnitsChangedThreadSafe(this.UnitsChanged), unitsType);
				return;
			}

			((LVAnalogOutputModuleForm)mInstrumentMainForm).UnitsChanged((LVEmsGlobal.UnitsEnum)unitsType);
		}

		public override void ActivateInstrument(string instrument)
		{
			// Activates only when the name matches this form's index, LVAnalogOutput1 for 0 and
			// LVAnalogOutput2 for 1; other indices never match.
			if ((instrument == "LVAnalogOutput1" && ((LVAnalogOutputModuleForm)mInstrumentMainForm).AnalogOutputIndex == 0)
				|| instrument == "LVAnalogOutput2" && ((LVAnalogOutputModuleForm)mInstrumentMainForm).AnalogOutputIndex == 1)
			{
				((LVAnalogOutputModuleForm)mInstrumentMainForm).Activate();
			}
		}

		public override void SetConnectionState(string serialNumber, LVEmsGlobal.ConnectionState state)
		{
			((LVAnalogOutputModuleForm)this.mInstrumentMainForm).SetConnectionState(serialNumber, state);
		}
		
		public override LVEmsGlobal.ConnectionState GetConnectionState()
		{
			return ((LVAnalogOutputModuleForm)this.mInstrumentMainForm).GetConnectionState();
		}
	}
}
