// Stand-in for the maker's acquisition client library (RaltaLia.Acq), written from its callers.
// Nothing in the instrument starts its acquisition thread; these stay minimal.
using System;
using System.Threading;

namespace RaltaLia.Acq
{
    public enum LVAcqDataType { ANALOG_OUTPUT }

    [Serializable]
    public abstract class LVAcqData
    {
        protected byte[] mData;
        protected LVAcqDataType mType;

        protected LVAcqData(LVAcqDataType type, int nbBytes)
        {
            mType = type;
            mData = new byte[nbBytes];
        }

        public abstract object Clone();
    }

    public interface IAcqClient
    {
    }

    public interface IAcqDataProvider
    {
    }

    public delegate IAcqDataProvider InitializeAcq();
    public delegate void UpdateData(LVAcqData[] data);

    /// <summary>Calls the init callback on a thread of its own; no data comes, so update is never called.</summary>
    public class LVAcqClient : IAcqClient
    {
        private readonly InitializeAcq init;

        public LVAcqClient(InitializeAcq init, UpdateData update)
        {
            this.init = init;
        }

        public void ResumeThread()
        {
            new Thread(() => init()) { IsBackground = true }.Start();
        }
    }

    /// <summary>Sends no data: nothing in the instrument reads any.</summary>
    public class LVBasicAcqDataProvider : MarshalByRefObject, IAcqDataProvider
    {
        public void InitDataReception(Type dataType, int index, int count)
        {
        }

        public override object InitializeLifetimeService() { return null; }
    }
}
