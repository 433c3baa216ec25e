/*
 * Holds one analog output sample in a 4-byte LVAcqData buffer; Clone creates a new instance and
 * copies those bytes into it.
 */
namespace RaltaLia.Instruments.LVAnalogOutput
{
	using System;
	using RaltaLia.Acq;
	using RaltaLia.AcqInterfaces;

	[Serializable]
	class LVAnalogOutputData : LVAcqData
	{
		const int NB_BYTES = 4;
		
		public LVAnalogOutputData() : base (LVAcqDataType.ANALOG_OUTPUT, NB_BYTES)
		{
		}
		
		public override object Clone()
		{
			LVAnalogOutputData analogData = new LVAnalogOutputData();
			mData.CopyTo(analogData.mData, 0);
			return analogData;
		}
	}
}
