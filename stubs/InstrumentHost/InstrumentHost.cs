// Stand-in for the host main application, plainly: a console program that serves the acquisition
// server's factory, starts LVAnalogOutput.exe, prints the instrument's events and makes the host's
// calls from commands read on standard input. It is not a rebuild of the main application.
// Usage: InstrumentHost [outputIndex (0: AO1, 1: AO2; default 0)] [acquisitionPort (default 9165)]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using RaltaLia.Acq;
using RaltaLia.AcqInterfaces;
using RaltaLia.LVDacEms.Acq;
using RaltaLia.LVDacEms.LVEmsCommon;

namespace InstrumentHost
{
    /// <summary>The acquisition server's factory: one DAI controller per DAI index.</summary>
    public class AcqFactory : MarshalByRefObject, IFactory
    {
        private readonly Dictionary<int, LVEmsDaiController> controllers = new Dictionary<int, LVEmsDaiController>();

        public object CreateInstance(Type interfaceType, object[] args)
        {
            throw new NotSupportedException("The acquisition server makes no single instance of " + interfaceType.FullName);
        }

        public object GetMultiInstanceOf(Type type, int index)
        {
            if (type != typeof(IEmsDaiController))
                throw new NotSupportedException("The acquisition server has no shared instance of " + type.FullName);
            lock (controllers)
            {
                LVEmsDaiController controller;
                if (!controllers.TryGetValue(index, out controller))
                    controllers[index] = controller = new LVEmsDaiController();
                return controller;
            }
        }

        public object CreateMultiInstance(Type type, int index, object[] args)
        {
            if (type != typeof(LVBasicAcqDataProvider))
                throw new NotSupportedException("The acquisition server makes no instance of " + type.FullName);
            return new LVBasicAcqDataProvider();
        }

        public override object InitializeLifetimeService() { return null; }
    }

    /// <summary>Receives the instrument's events and prints one line for each.</summary>
    public class EventSink : MarshalByRefObject
    {
        /// <summary>The last saved record, from SavingState or from the save command.</summary>
        public volatile object LastState;

        public void OnLoaded(LVInstrumentEventArgs e) { Console.WriteLine("event Loaded: index {0}", e.Index); }

        public void OnClosing(LVInstrumentEventArgs e) { Console.WriteLine("event Closing: index {0}", e.Index); }

        public void OnAskingData(LVInstrumentEventArgs e) { Console.WriteLine("event AskingData"); }

        public void OnSavingState(LVSavedStateEventArgs e)
        {
            Console.WriteLine("event SavingState: index {0}", e.Index);
            Program.PrintFields(e.State);
            LastState = e.State;
        }

        public override object InitializeLifetimeService() { return null; }
    }

    public static class Program
    {
        private const string Usage = "commands: language fr|en, units SI|PartialSI|Imperial|PartialImperial, save, restore, table, "
            + "index, activate LVAnalogOutput1|LVAnalogOutput2, connection [SERIAL Connected|Disconnected], ask, close, quit";
        private static readonly string[] UnitsNames = { "SI", "PartialSI", "Imperial", "PartialImperial" };

        private static Process child;
        private static IInstrument instrument;
        private static IWindowsFormProxy proxy;
        private static readonly EventSink sink = new EventSink();

        public static int Main(string[] args)
        {
            Console.SetOut(TextWriter.Synchronized(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true }));
            int outputIndex, acqPort = 9165;
            if (args.Length > 2 || !int.TryParse(args.Length > 0 ? args[0] : "0", out outputIndex)
                || (args.Length > 1 && !int.TryParse(args[1], out acqPort)))
            {
                Console.WriteLine("usage: InstrumentHost [outputIndex] [acquisitionPort]");
                return 2;
            }

            try
            {
                ServeAcquisition(acqPort);
            }
            catch (Exception e)
            {
                Console.WriteLine("cannot serve on port {0}: {1}", acqPort, e.Message);
                return 1;
            }

            int port = FreePort();

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LVAnalogOutput.exe");
            string arguments = string.Format("tcp://localhost:{0}/LVDacEmsAcq.rem 0 {1} {2} 0", acqPort, port, outputIndex);
            var info = new ProcessStartInfo(exe, arguments) { UseShellExecute = false };
            Console.WriteLine("starting {0} {1}", exe, arguments);
            child = Process.Start(info);

            var factory = (IFactory)Activator.GetObject(typeof(IFactory), "tcp://localhost:" + port + "/LVAnalogOutputFactory.rem");
            instrument = Retry(() => (IInstrument)factory.CreateInstance(typeof(IInstrument), null));
            if (instrument != null)
            {
                // Printed before subscribing: the instrument raises Loaded as soon as one subscribes.
                Console.WriteLine("connected to the instrument on port {0}", port);
                instrument.Loaded += sink.OnLoaded;
                instrument.Closing += sink.OnClosing;
                instrument.AskingData += sink.OnAskingData;
                ((ISavingStateInstrument)instrument).SavingState += sink.OnSavingState;
                proxy = Retry(() => (IWindowsFormProxy)factory.CreateInstance(typeof(IWindowsFormProxy), null));
            }
            if (proxy == null)
            {
                try { child.Kill(); } catch (Exception) { }
                return 1;
            }

            // Commands come on a thread of their own; the host ends when the instrument's process does.
            new Thread(ReadCommands) { IsBackground = true }.Start();
            child.WaitForExit();
            Console.WriteLine("instrument ended (exit code {0})", child.ExitCode);
            return 0;
        }

        /// <summary>
        /// Serves the acquisition server's factory on the port; the same channel receives the
        /// instrument's event callbacks.
        /// </summary>
        public static void ServeAcquisition(int acqPort)
        {
            var serverSinks = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            IDictionary props = new Hashtable { { "name", "InstrumentHost" }, { "port", acqPort } };
            ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), serverSinks), false);
            RemotingServices.Marshal(new AcqFactory(), "LVDacEmsAcq.rem", typeof(IFactory));
        }

        /// <summary>A loopback port that nothing listens on now.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Runs one command a line until standard input ends.</summary>
        private static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                try
                {
                    if (!Run(words))
                        Console.WriteLine(Usage);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }

        /// <summary>Asks every 200 ms, for about 60 s, until the instrument answers non-null.</summary>
        private static T Retry<T>(Func<T> ask) where T : class
        {
            Exception last = null;
            for (int i = 0; i < 300 && !child.HasExited; i++)
            {
                try
                {
                    T answer = ask();
                    if (answer != null)
                        return answer;
                }
                catch (Exception e)
                {
                    last = e;
                }
                Thread.Sleep(200);
            }
            Console.WriteLine("the instrument did not answer" + (last != null ? ": " + last.Message : ""));
            return null;
        }

        /// <summary>Makes the host call that a command names; false for a command it does not know.</summary>
        private static bool Run(string[] words)
        {
            string arg = words.Length > 1 ? words[1] : null;
            switch (words[0] + " " + words.Length)
            {
                case "language 2":
                    if (arg != "fr" && arg != "en")
                        return false;
                    proxy.SetLanguage(arg);
                    break;
                case "units 2":
                    if (Array.IndexOf(UnitsNames, arg) < 0)
                        return false;
                    proxy.UnitsChanged((int)(LVEmsGlobal.UnitsEnum)Enum.Parse(typeof(LVEmsGlobal.UnitsEnum), arg));
                    break;
                case "save 1":
                    IEmsSerializable record = proxy.GetSettings();
                    PrintFields(record);
                    sink.LastState = record;
                    return true;
                case "restore 1":
                    var last = sink.LastState as IEmsSerializable;
                    if (last == null)
                    {
                        Console.WriteLine("no saved record yet: save first");
                        return true;
                    }
                    proxy.SetSettings(last, "");
                    break;
                case "table 1":
                    string instrumentId = null, instrumentName = null;
                    ArrayList settings = new ArrayList(), data = new ArrayList();
                    proxy.GetTableSetting(ref instrumentId, ref instrumentName, ref settings);
                    proxy.GetTableData(ref data);
                    Console.WriteLine("instrument {0}, name {1}", instrumentId, instrumentName);
                    Console.WriteLine("settings:");
                    PrintEntries(settings);
                    Console.WriteLine("data:");
                    PrintEntries(data);
                    return true;
                case "index 1":
                    Console.WriteLine("index {0}", proxy.GetIndex());
                    return true;
                case "activate 2":
                    if (arg != "LVAnalogOutput1" && arg != "LVAnalogOutput2")
                        return false;
                    proxy.ActivateInstrument(arg);
                    break;
                case "connection 3":
                    if (words[2] != "Connected" && words[2] != "Disconnected")
                        return false;
                    proxy.SetConnectionState(arg, (LVEmsGlobal.ConnectionState)Enum.Parse(typeof(LVEmsGlobal.ConnectionState), words[2]));
                    break;
                case "connection 1":
                    Console.WriteLine("connection {0}", proxy.GetConnectionState());
                    return true;
                case "ask 1":
                    instrument.AskData();
                    break;
                case "close 1":
                    proxy.Close();
                    break;
                case "quit 1":
                    child.Kill(); // Main then sees the instrument's process end.
                    break;
                default:
                    return false;
            }
            Console.WriteLine("ok");
            return true;
        }

        /// <summary>Prints the public fields of a saved record, one a line.</summary>
        public static void PrintFields(object record)
        {
            if (record == null)
            {
                Console.WriteLine("  (no record)");
                return;
            }
            foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} = {1}", field.Name, field.GetValue(record)));
        }

        private static void PrintEntries(ArrayList entries)
        {
            foreach (object entry in entries ?? new ArrayList())
            {
                var pair = entry as string[];
                Console.WriteLine(pair != null && pair.Length == 2 ? "  " + pair[0] + " = " + pair[1] : "  " + entry);
            }
        }
    }
}
