namespace RaltaLia.Instruments.LVAnalogOutput
{
    using System;
    using System.Drawing;
    using RaltaLia.LVDacEms.LVEmsCommon;

    /// <summary>
    /// The saved state of the instrument: the settings (enums and Units as int) and the window
    /// geometry, as LVAnalogOutputHelper reads and writes them.
    /// </summary>
    [Serializable]
    public class LVAnalogOutputSerializable : IEmsSerializable
    {
        public int FunctionType;
        public int CommandName;
        public int CommandNameImp;
        public float MaxCommand;
        public float VoltageForMaxCommand;
        public float MinCommand;
        public float VoltageForMinCommand;
        public float CommandStep;
        public float CommandValue;
        public int Waveform;
        public float Frequency;
        public float Amplitude;
        public int Status;
        public int Units;
        public Point WindowLocation;
        public Size WindowSize;
    }
}
