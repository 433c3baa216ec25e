// The start and the close, end to end: the host stand-in starts LVAnalogOutput.exe as a child
// process, subscribes through its factory, and closes it on the command `close`.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Xunit;

public class HostTests
{
    [Fact]
    public void HostStartsTheInstrumentAndClosesItWithItsSavedState()
    {
        int acqPort = InstrumentHost.Program.FreePort();
        var info = new ProcessStartInfo("mono", "InstrumentHost.exe 0 " + acqPort)
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        var lines = new BlockingCollection<string>();
        using (Process host = Process.Start(info))
        {
            try
            {
                new Thread(() => { string l; while ((l = host.StandardOutput.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
                List<string> start = ReadUntil(lines, "event Loaded: index 0");
                Assert.Contains(start, l => l.StartsWith("connected to the instrument"));
                Assert.Contains(start, l => l.StartsWith("AO1 function ")); // the load writes all settings

                // Started with three arguments, an instrument drives AO1 of the first DAI.
                info.Arguments = "LVAnalogOutput.exe tcp://localhost:" + acqPort + "/LVDacEmsAcq.rem 0 " + InstrumentHost.Program.FreePort();
                using (Process second = Process.Start(info))
                {
                    ReadUntil(lines, "AO1 value 2047"); // its load reached the device
                    second.Kill();
                }

                host.StandardInput.WriteLine("close");
                List<string> close = ReadUntil(lines, "event Closing: index 0");
                int saving = close.IndexOf("event SavingState: index 0");
                Assert.True(saving >= 0, string.Join("\n", close));
                Assert.Contains("  MaxCommand = 10", close.GetRange(saving, close.Count - saving));
                Assert.True(host.WaitForExit(30000), "the host did not end");
            }
            finally
            {
                if (!host.HasExited) host.Kill();
            }
        }
    }

    /// <summary>The lines read up to and including the one wanted (a minute at most).</summary>
    private static List<string> ReadUntil(BlockingCollection<string> lines, string wanted)
    {
        var read = new List<string>();
        string line;
        while (lines.TryTake(out line, 60000))
        {
            read.Add(line);
            if (line == wanted) return read;
        }
        throw new Exception("no \"" + wanted + "\" in:\n" + string.Join("\n", read));
    }
}
