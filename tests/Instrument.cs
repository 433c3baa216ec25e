// The instrument under test, started the way the program starts: its own Main, here in an
// AppDomain of its own (so that LVAnalogOutput.exe is the entry assembly, which Images.cs needs)
// on an STA thread, with the acquisition server served from that domain. Main registers a named
// channel, which a process can do once: all the in-process tests share this one instrument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RaltaLia.AcqInterfaces;
using RaltaLia.Instruments.LVAnalogOutput;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;

public sealed class InstrumentFixture : IDisposable
{
    private readonly Agent agent;
    private readonly Thread main;

    public InstrumentFixture()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory; // the output folder (the tests run shadow-copied)
        AppDomain domain = AppDomain.CreateDomain("instrument", null, new AppDomainSetup { ApplicationBase = bin });
        agent = (Agent)domain.CreateInstanceAndUnwrap(typeof(Agent).Assembly.FullName, typeof(Agent).FullName);
        int acqPort = InstrumentHost.Program.FreePort(), clientPort = InstrumentHost.Program.FreePort();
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
}

/// <summary>Lives in the instrument's domain: serves the acquisition server and subscribes as the host does.</summary>
public class Agent : MarshalByRefObject
{
    public void Serve(int acqPort)
    {
        Console.SetOut(I.DeviceOut);
        InstrumentHost.Program.ServeAcquisition(acqPort);
    }

    /// <summary>Subscribes to Loaded at once (the instrument waits about a second), then waits for it.</summary>
    public void AwaitLoaded()
    {
        var factory = new LVAnalogOutputFactory();
        IInstrument instrument = null;
        for (int i = 0; i < 3000 && instrument == null; i++, Thread.Sleep(10))
            instrument = (IInstrument)factory.CreateInstance(typeof(IInstrument), null);
        if (instrument == null) throw new Exception("the instrument did not start");
        var loaded = new ManualResetEvent(false);
        instrument.Loaded += e => loaded.Set();
        if (!loaded.WaitOne(30000)) throw new Exception("Loaded not raised");
        I.Proxy = (IWindowsFormProxy)factory.CreateInstance(typeof(IWindowsFormProxy), null);
        I.Form = (LVAnalogOutputModuleForm)LVApp.GetApp(typeof(LVAnalogOutput)).MainForm;
        I.Panel = (LVAnalogOutputGraphicPanel)I.Ui(() => I.Find(I.Form, c => c is LVAnalogOutputGraphicPanel));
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
    private static readonly StringWriter DeviceLog = new StringWriter();
    public static readonly TextWriter DeviceOut = TextWriter.Synchronized(DeviceLog); // locks itself
    public static readonly List<string> MessageBoxes = new List<string>();
    public static IWindowsFormProxy Proxy;
    public static LVAnalogOutputModuleForm Form;
    public static LVAnalogOutputGraphicPanel Panel;
    public static LVAnalogOutputSettings S { get { return Form.SettingsAnalogOutput; } }

    /// <summary>
    /// Runs the action on the UI thread and waits for it; a message box that it shows meanwhile
    /// is closed, its text kept in MessageBoxes.
    /// </summary>
    public static void Ui(Action a)
    {
        IAsyncResult done = Form.BeginInvoke(a);
        while (!done.AsyncWaitHandle.WaitOne(50))
        {
            var box = (Form)Form.Invoke(new Func<Form>(() =>
                Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")));
            if (box == null) continue;
            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            MessageBoxes.Add((string)text?.GetValue(box) ?? box.Text);
            Form.Invoke(new Action(box.Close));
        }
        Form.EndInvoke(done);
    }

    public static T Ui<T>(Func<T> f) { T r = default(T); Ui(() => { r = f(); }); return r; }
    public static void Set(string name, object value) { Ui(() => S[name].Value = value); }
    public static object Get(string name) { return Ui(() => S[name].Value); }

    /// <summary>The device's lines written while the action runs on the UI thread.</summary>
    public static string Device(Action a)
    {
        lock (DeviceOut) DeviceLog.GetStringBuilder().Clear();
        Ui(a);
        lock (DeviceOut) return DeviceLog.ToString();
    }

    /// <summary>A known state: English, SI units, DC on the Voltage preset, the knob, defaults.</summary>
    public static void Reset()
    {
        Proxy.SetLanguage("en");
        Ui(() =>
        {
            S["CommandName"].Value = CommandName.Frequency; // a new preset resets ranges, voltages, step
            S["CommandName"].Value = CommandName.Voltage;
        });
        Proxy.UnitsChanged((int)LVEmsGlobal.UnitsEnum.SI);
        Ui(() =>
        {
            S["Function"].Value = FunctionType.DC;
            S["ButtonType"].Value = ButtonType.Knob;
            S["CommandValue"].Value = 0f;
            S["Waveform"].Value = Waveform.Sine;
            S["Frequency"].Value = 30f;
            S["Amplitude"].Value = 5f;
            S["Status"].Value = StartStopStatus.Stopped;
        });
        MessageBoxes.Clear();
    }

    public static Control Find(Control parent, Func<Control, bool> match)
    {
        foreach (Control c in parent.Controls)
        {
            Control found = match(c) ? c : Find(c, match);
            if (found != null) return found;
        }
        return null;
    }
}
