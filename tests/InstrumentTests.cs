using System;
using System.Windows.Forms;
using RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;
using Xunit;

public class InstrumentTests : IClassFixture<InstrumentFixture>
{
    private readonly InstrumentFixture instrument;
    public InstrumentTests(InstrumentFixture instrument) { this.instrument = instrument; }

    static void P(string s) { System.IO.File.AppendAllText("/tmp/aot/probe.txt", s + "\n"); }
    [Fact]
    public void Probe() => instrument.Run(() =>
    {
        P("loaded " + I.LoadedIndex + " entry " + System.Reflection.Assembly.GetEntryAssembly());
        P(I.Device(() => I.Panel.FirstKnobButton.Value = 2.5f));
        P(I.Device(() => I.S["Function"].Value = FunctionType.Shape));
        P(I.Device(() => I.Panel.ButtonStartStop.PerformClick()));
        P("img " + (I.Panel.Diagram.Image != null));
        I.Form.BeginInvoke(new Action(() => I.S["Function"].Value = FunctionType.DC; I.S["MaxCommand"].Value = -20f));
        System.Threading.Thread.Sleep(500);
        P(I.Ui(() => string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<Form>(Application.OpenForms), f => f.GetType().Name + ":" + f.Text))));
        var box = I.Ui(() => System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<Form>(Application.OpenForms), f => f.GetType().Name == "MessageBoxForm"));
        P("max " + I.Get("MaxCommand") + " box " + box);
        I.Ui(() => box.Close());
        System.Threading.Thread.Sleep(300);
        P(I.Ui(() => string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<Form>(Application.OpenForms), f => f.GetType().Name + ":" + f.Text))));
        P("activeform " + Form.ActiveForm);
        var other = I.Ui(() => { var f = new Form(); f.Show(); f.Activate(); return f; });
        System.Threading.Thread.Sleep(300);
        P("activeform " + Form.ActiveForm);
        I.Proxy.ActivateInstrument("LVAnalogOutput2"); System.Threading.Thread.Sleep(300);
        P("activeform2 " + Form.ActiveForm);
        I.Proxy.ActivateInstrument("LVAnalogOutput1"); System.Threading.Thread.Sleep(300);
        P("activeform1 " + Form.ActiveForm);
        I.Ui(() => other.Close());
    });
}
