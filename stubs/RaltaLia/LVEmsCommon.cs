// Stand-in for the maker's common instrument library (RaltaLia.LVDacEms.LVEmsCommon), written from
// its callers: the application registry, the instrument's factory and window proxy bases, the
// module base, and the enums and interfaces shared with the acquisition server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using RaltaLia.AcqInterfaces;

namespace RaltaLia.LVDacEms.LVEmsCommon
{
    /// <summary>An application; each registers itself by its type when built.</summary>
    public class LVApp : MarshalByRefObject
    {
        private static readonly Dictionary<Type, LVApp> apps = new Dictionary<Type, LVApp>();
        protected Form mMainForm;
        protected LVAppSettings mSettings;

        public LVApp()
        {
            lock (apps)
            {
                apps[GetType()] = this;
            }
        }

        public static LVApp GetApp(Type type)
        {
            lock (apps)
            {
                LVApp app;
                return apps.TryGetValue(type, out app) ? app : null;
            }
        }

        public Form MainForm { get { return mMainForm; } }

        public LVAppSettings Settings { get { return mSettings; } }

        public virtual void Dispose()
        {
            lock (apps)
            {
                if (GetApp(GetType()) == this)
                    apps.Remove(GetType());
            }
        }

        public override object InitializeLifetimeService() { return null; }
    }

    public class LVInstrument : LVApp
    {
        protected IFactory mAcqFactory;
        protected string mMainWindowHandle;

        public LVInstrument(IFactory acqFactory, string mainWindowHandle)
        {
            mAcqFactory = acqFactory;
            mMainWindowHandle = mainWindowHandle;
        }
    }

    /// <summary>The application's own settings; item 0 is the language.</summary>
    public class LVAppSettings
    {
        private readonly LVAppSetting[] items = { new LVAppSetting("en") };

        public LVAppSetting this[int index] { get { return items[index]; } }
    }

    public class LVAppSetting
    {
        public LVAppSetting(object value) { Value = value; }

        public object Value { get; set; }
    }

    /// <summary>An instrument's factory makes single instances only.</summary>
    public abstract class LVAppFactory : MarshalByRefObject, IFactory
    {
        public abstract object CreateInstance(Type interfaceType, object[] args);

        public object GetMultiInstanceOf(Type type, int index)
        {
            throw new NotSupportedException(GetType().FullName + " makes single instances only");
        }

        public object CreateMultiInstance(Type type, int index, object[] args)
        {
            throw new NotSupportedException(GetType().FullName + " makes single instances only");
        }

        public override object InitializeLifetimeService() { return null; }
    }

    public delegate void SetLanguageGoodThread(string language);
    public delegate void GetTableSettingThreadSafe(ref string instrument, ref string instrumentName, ref ArrayList setting);
    public delegate void GetTableDataThreadSafe(ref ArrayList data);
    public delegate void UnitsChangedThreadSafe(int unitsType);

    /// <summary>The host's handle on an instrument's main window.</summary>
    public abstract class LVAppFormProxy : MarshalByRefObject, IWindowsFormProxy
    {
        protected Form mInstrumentMainForm;
        protected int instrumentIndex = -1;
        protected bool mInstrumentIsClosing;

        protected LVAppFormProxy(Form form)
        {
            mInstrumentMainForm = form;
            form.FormClosing += delegate { mInstrumentIsClosing = true; };
        }

        public abstract void Close();
        public abstract void SetLanguage(string language);
        public abstract void GetTableSetting(ref string instrument, ref string instrumentName, ref ArrayList setting);
        public abstract void GetTableData(ref ArrayList data);
        public abstract IEmsSerializable GetSettings();
        public abstract void SetSettings(IEmsSerializable settings, string daiVersion);
        public abstract int GetIndex();
        public abstract void UnitsChanged(int unitsType);
        public abstract void ActivateInstrument(string instrument);
        public abstract void SetConnectionState(string serialNumber, LVEmsGlobal.ConnectionState state);
        public abstract LVEmsGlobal.ConnectionState GetConnectionState();

        public override object InitializeLifetimeService() { return null; }
    }

    /// <summary>A module: the forms of an instrument and its link to the acquisition server.</summary>
    public abstract class LVModule
    {
        private readonly List<Form> controls = new List<Form>();
        protected IFactory mAcqFactory;

        public List<Form> Controls { get { return controls; } }

        public Form ModuleForm { get { return controls.Count > 0 ? controls[0] : null; } }

        public IFactory AcqFactory { get { return mAcqFactory; } }

        public int ClientPort { get; set; }

        public virtual void Dispose()
        {
            controls.Clear();
        }

        public abstract void StartInstrument(Type instrument);
        protected abstract void InitializeAcq();
        protected abstract void InitRemotingRelationship(Type[] types, string knownInstrumentName, string channelUri);
        protected abstract void OnInstrumentClosing(LVInstrumentEventArgs e);
        protected abstract void OnInstrumentLoaded(LVInstrumentEventArgs e);
    }

    public interface IInitializable
    {
        int Initialize();
    }

    /// <summary>Marks a saved instrument state.</summary>
    public interface IEmsSerializable
    {
    }

    /// <summary>The calls an instrument makes on the DAI's controller.</summary>
    public interface IEmsDaiController
    {
        ModuleConnectionMode GetConnectionMode();
        void SetAnalogOutputFunction(int index, LVEmsAnalogOutput.FunctionType function);
        void SetAnalogOutputWaveform(int index, LVEmsAnalogOutput.Waveform waveform);
        void SetAnalogOuputFrequency(int index, float frequency);
        void SetAnalogOuputAmplitude(int index, float amplitude);
        void SetAnalogOutputStartStop(int index, StartStopStatus status);
        void SetAnalogOutputValue(int index, int value);
        int GetOutputAOMin(int index);
        int GetOutputAOMax(int index);
    }

    public static class LVEmsGlobal
    {
        // The settings test SI/PartialSI, the graphic panel Metric/Bilingual: the aliases agree.
        public enum UnitsEnum { SI, PartialSI, Imperial, PartialImperial, Metric = SI, Bilingual = PartialSI }

        public enum ConnectionState { Disconnected, Connected }
    }

    public enum ModuleConnectionMode { OneModule, MultiModule }

    public enum StartStopStatus { Stopped, Started, Stop = Stopped }
}

namespace RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput
{
    // The settings say DC/Shape, the graphic panel CommandButton/FunctionGenerator: same modes.
    public enum FunctionType { DC, Shape, CommandButton = DC, FunctionGenerator = Shape }

    public enum ButtonType { Knob, Slider, Potentiometer = Knob }

    public enum Waveform { Sine, Square, Triangle, Sawtooth }

    // CommandName and CommandNameImp are cast to each other: their members keep one order.
    public enum CommandName { Voltage, Current, Speed, Torque, Frequency, Ratio, Angle, WindSpeed }

    public enum CommandNameImp { Voltage, Current, Speed, Torque, Frequency, Ratio, Angle, WindSpeed }
}
