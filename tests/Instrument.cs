// The instrument under test, started the way the program starts: its own Main, here in an
// AppDomain of its own (so that LVAnalogOutput.exe is the entry assembly, which Images.cs needs)
// on an STA thread, with the acquisition server served from that domain. Main registers a named
// channel, which a process can do once: all the in-process tests share this one instrument.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using RaltaLia.AcqInterfaces;
using RaltaLia.Instruments.LVAnalogOutput;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;
using Xunit;

public sealed class InstrumentFixture : IDisposable
{
    private readonly Agent agent;
    private readonly Thread main;

    public InstrumentFixture()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory; // the output folder (the tests run shadow-copied)
        AppDomain domain = AppDomain.CreateDomain("instrument", null, new AppDomainSetup { ApplicationBase = bin });
        agent = (Agent)domain.CreateInstanceAndUnwrap(typeof(Agent).Assembly.FullName, typeof(Agent).FullName);
        int acqPort = FreePort(), clientPort = FreePort();
        agent.Serve(acqPort);
        string[] args = { "tcp://localhost:" + acqPort + "/LVDacEmsAcq.rem", "0", clientPort.ToString(), "0", "0" };
        main = new Thread(() => domain.ExecuteAssembly(Path.Combine(bin, "LVAnalogOutput.exe"), args)) { IsBackground = true };
        main.SetApartmentState(ApartmentState.STA);
        main.Start();
        agent.AwaitLoaded();
    }

    /// <summary>Runs a test body in the instrument's domain (a lambda that captures nothing).</summary>
    public void Run(Action body) { agent.Run(body); }

    public void Dispose()
    {
        agent.Run(() => I.Proxy.Close());
        main.Join(10000);
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>Lives in the instrument's domain: serves the acquisition server and subscribes as the host does.</summary>
public class Agent : MarshalByRefObject
{
    public void Serve(int acqPort)
    {
        Console.SetOut(TextWriter.Synchronized(I.DeviceLog));
        var server = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
        var props = new Hashtable { { "name", "tests.acq" }, { "port", acqPort } };
        ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), server), false);
        RemotingServices.Marshal(new InstrumentHost.AcqFactory(), "LVDacEmsAcq.rem", typeof(IFactory));
    }

    /// <summary>Subscribes to Loaded at once (the instrument waits about a second), then waits for it.</summary>
    public void AwaitLoaded()
    {
        var factory = new LVAnalogOutputFactory();
        IInstrument instrument = null;
        for (int i = 0; i < 3000 && instrument == null; i++, Thread.Sleep(10))
            instrument = (IInstrument)factory.CreateInstance(typeof(IInstrument), null);
        Assert.NotNull(instrument);
        var loaded = new ManualResetEvent(false);
        instrument.Loaded += e => { I.LoadedIndex = e.Index; loaded.Set(); };
        Assert.True(loaded.WaitOne(30000), "Loaded not raised");
        I.Proxy = (IWindowsFormProxy)factory.CreateInstance(typeof(IWindowsFormProxy), null);
        I.Form = (LVAnalogOutputModuleForm)LVApp.GetApp(typeof(LVAnalogOutput)).MainForm;
        I.Panel = I.Ui(() => I.Find<LVAnalogOutputGraphicPanel>(I.Form));
    }

    public void Run(Action body)
    {
        try { body(); }
        catch (Exception e) { throw new Exception(e.ToString()); }
    }

    public override object InitializeLifetimeService() { return null; }
}

/// <summary>The instrument's parts and the host's handle, as seen from the instrument's domain.</summary>
public static class I
{
    public static readonly StringWriter DeviceLog = new StringWriter();
    public static int LoadedIndex = -1;
    public static IWindowsFormProxy Proxy;
    public static LVAnalogOutputModuleForm Form;
    public static LVAnalogOutputGraphicPanel Panel;
    public static LVAnalogOutputSettings S { get { return Form.SettingsAnalogOutput; } }

    public static void Ui(Action a) { Form.Invoke(a); }
    public static T Ui<T>(Func<T> f) { return (T)Form.Invoke(f); }
    public static void Set(string name, object value) { Ui(() => S[name].Value = value); }
    public static object Get(string name) { return S[name].Value; }

    /// <summary>The device's lines written while the action runs on the UI thread.</summary>
    public static string Device(Action a)
    {
        lock (DeviceLog) DeviceLog.GetStringBuilder().Clear();
        Ui(a);
        lock (DeviceLog) return DeviceLog.ToString();
    }

    public static T Find<T>(Control parent) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            T found = c as T ?? Find<T>(c);
            if (found != null) return found;
        }
        return null;
    }
}
