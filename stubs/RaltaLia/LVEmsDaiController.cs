// Stand-in for the DAI (the data acquisition interface) behind the host's acquisition server: it
// keeps what it is told per analog output and prints one line per call on the host's console.
// Its raw range is that of a 12-bit converter, 0..4095.
using System;
using System.Collections.Generic;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;

namespace RaltaLia.LVDacEms.Acq
{
    public class LVEmsDaiController : MarshalByRefObject, IEmsDaiController
    {
        private class Output
        {
            public FunctionType Function;
            public Waveform Waveform;
            public float Frequency;
            public float Amplitude;
            public StartStopStatus Status;
            public int Value;
        }

        private readonly Dictionary<int, Output> outputs = new Dictionary<int, Output>();

        private Output At(int index, string what, object value)
        {
            Console.WriteLine("AO{0} {1} {2}", index + 1, what, value);
            Output output;
            if (!outputs.TryGetValue(index, out output))
                outputs[index] = output = new Output();
            return output;
        }

        public ModuleConnectionMode GetConnectionMode() { return ModuleConnectionMode.OneModule; }

        public void SetAnalogOutputFunction(int index, FunctionType function) { At(index, "function", function).Function = function; }

        public void SetAnalogOutputWaveform(int index, Waveform waveform) { At(index, "waveform", waveform).Waveform = waveform; }

        public void SetAnalogOuputFrequency(int index, float frequency) { At(index, "frequency", frequency).Frequency = frequency; }

        public void SetAnalogOuputAmplitude(int index, float amplitude) { At(index, "amplitude", amplitude).Amplitude = amplitude; }

        public void SetAnalogOutputStartStop(int index, StartStopStatus status) { At(index, "status", status).Status = status; }

        public void SetAnalogOutputValue(int index, int value) { At(index, "value", value).Value = value; }

        public int GetOutputAOMin(int index) { return 0; }

        public int GetOutputAOMax(int index) { return 4095; }

        public override object InitializeLifetimeService() { return null; }
    }
}
