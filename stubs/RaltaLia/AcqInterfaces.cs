// Stand-in for the maker's acquisition interfaces library (RaltaLia.AcqInterfaces), written from
// its callers: the instrument's sources and the host stand-in.
using System;
using System.Collections;
using RaltaLia.LVDacEms.LVEmsCommon;

namespace RaltaLia.AcqInterfaces
{
    public interface IFactory
    {
        object CreateInstance(Type interfaceType, object[] args);
        object GetMultiInstanceOf(Type type, int index);
        object CreateMultiInstance(Type type, int index, object[] args);
    }

    public delegate void InstrumentClosingHandler(LVInstrumentEventArgs e);
    public delegate void InstrumentLoadedHandler(LVInstrumentEventArgs e);
    public delegate void InstrumentAskingHandler(LVInstrumentEventArgs e);
    public delegate void InstrumentSavingStateHandler(LVSavedStateEventArgs e);

    public interface IInstrument
    {
        event InstrumentClosingHandler Closing;
        event InstrumentLoadedHandler Loaded;
        event InstrumentAskingHandler AskingData;
        void AskData();
    }

    public interface ISavingStateInstrument
    {
        event InstrumentSavingStateHandler SavingState;
    }

    [Serializable]
    public class LVInstrumentEventArgs : EventArgs
    {
        private readonly object instrument;
        private readonly int index;

        public LVInstrumentEventArgs(object instrument) : this(instrument, -1) { }

        public LVInstrumentEventArgs(object instrument, int index)
        {
            this.instrument = instrument;
            this.index = index;
        }

        public object Instrument { get { return instrument; } }
        public int Index { get { return index; } }
    }

    [Serializable]
    public class LVSavedStateEventArgs : EventArgs
    {
        private readonly object state;
        private readonly Type type;
        private readonly int index;

        public LVSavedStateEventArgs(object state, Type type, int index)
        {
            this.state = state;
            this.type = type;
            this.index = index;
        }

        public object State { get { return state; } }
        public Type StateType { get { return type; } }
        public int Index { get { return index; } }
    }

    /// <summary>The calls the host makes on an instrument's main window.</summary>
    public interface IWindowsFormProxy
    {
        void Close();
        void SetLanguage(string language);
        void GetTableSetting(ref string instrument, ref string instrumentName, ref ArrayList setting);
        void GetTableData(ref ArrayList data);
        IEmsSerializable GetSettings();
        void SetSettings(IEmsSerializable settings, string daiVersion);
        int GetIndex();
        void UnitsChanged(int unitsType);
        void ActivateInstrument(string instrument);
        void SetConnectionState(string serialNumber, LVEmsGlobal.ConnectionState state);
        LVEmsGlobal.ConnectionState GetConnectionState();
    }
}
