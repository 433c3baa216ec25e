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

    /// <summary>Gets its data provider from the init callback on a thread of its own.</summary>
    public class LVAcqClient : IAcqClient
    {
        private readonly InitializeAcq init;
        private readonly UpdateData update;
        private IAcqDataProvider provider;

        public LVAcqClient(InitializeAcq init, UpdateData update)
        {
            this.init = init;
            this.update = update;
        }

        public void ResumeThread()
        {
            new Thread(() => provider = init()) { IsBackground = true }.Start();
        }
    }

    public class LVBasicAcqDataProvider : MarshalByRefObject, IAcqDataProvider
    {
        private Type dataType;
        private int index;
        private int count;

        public void InitDataReception(Type dataType, int index, int count)
        {
            this.dataType = dataType;
            this.index = index;
            this.count = count;
        }

        public override object InitializeLifetimeService() { return null; }
    }
}
