// The instrument's jobs and rules, in the one instrument that InstrumentFixture starts. Each body
// is a lambda that captures nothing, run in the instrument's domain (see Instrument.cs); it first
// sets the state it needs with I.Reset(). The device's lines are those of LVEmsDaiController:
// -10..10 V maps onto its raw 0..4095, so 2.5 V is (12.5 / 20) * 4095 = 2559.
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using RaltaLia.Instruments.LVAnalogOutput;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.LVDacEms.LVEmsCommon.LVEmsAnalogOutput;
using Xunit;
using Units = RaltaLia.LVDacEms.LVEmsCommon.LVEmsGlobal.UnitsEnum;

public class InstrumentTests : IClassFixture<InstrumentFixture>
{
    /// <summary>
    /// The single shared instance: xUnit creates it before the first test of this class and
    /// disposes it after the last.
    /// </summary>
    private readonly InstrumentFixture instrument;

    public InstrumentTests(InstrumentFixture instrument) { this.instrument = instrument; }

    [Fact]
    public void DcCommandFromTheKnobAndTheSliderReachesTheDevice() => instrument.Run(() =>
    {
        I.Reset();
        Assert.Contains("AO1 value 2559", I.Device(() => I.Panel.FirstKnobButton.Value = 2.5f));
        Assert.Equal(25, I.Panel.Slider.Value);
        I.Ui(() => { I.S["ButtonType"].Value = ButtonType.Slider; I.S["CommandValue"].Value = 0f; });
        Assert.True(I.Panel.SlideGroupBox.Visible && !I.Panel.FirstKnobGrpBox.Visible);
        Assert.Contains("AO1 value 2559", I.Device(() => I.Panel.Slider.Value = 25));
        Assert.Equal(2.5f, I.Get("CommandValue"));
    });

    [Fact]
    public void FunctionGeneratorReachesTheDeviceAndShowsEachWaveform() => instrument.Run(() =>
    {
        I.Reset();
        Assert.Contains("AO1 function " + FunctionType.Shape, I.Device(() => I.S["Function"].Value = FunctionType.Shape));
        foreach (Waveform waveform in new[] { Waveform.Square, Waveform.Triangle, Waveform.Sawtooth, Waveform.Sine })
        {
            // Clearing the image first means that the NotNull check proves each waveform draws the
            // diagram again. The loop ends on Sine, the waveform that Reset sets, which is a
            // change after Sawtooth.
            I.Ui(() => I.Panel.Diagram.Image = null);
            Assert.Contains("AO1 waveform " + waveform, I.Device(() => I.S["Waveform"].Value = waveform));
            Assert.NotNull(I.Ui(() => I.Panel.Diagram.Image));
        }
        // With the Shape function, the first knob drives the frequency and the second drives the
        // amplitude.
        Assert.Contains("AO1 frequency 60", I.Device(() => I.Panel.FirstKnobButton.Value = 60f));
        Assert.Contains("AO1 amplitude 2.5", I.Device(() => I.Panel.SecondKnobButton.Value = 2.5f));
        // Two clicks toggle the output, first to Started and then back to Stopped.
        Assert.Contains("AO1 status " + StartStopStatus.Started, I.Device(() => I.Panel.ButtonStartStop.PerformClick()));
        Assert.Contains("AO1 status " + StartStopStatus.Stopped, I.Device(() => I.Panel.ButtonStartStop.PerformClick()));
    });

    [Fact]
    public void CommandPresetsSetTheRangesAndHoldTheValueInThem() => instrument.Run(() =>
    {
        I.Reset();
        // -5 lies outside 0..127, the Frequency range. Choosing the preset resets the range and
        // step and leaves the command at 0.
        I.Set("CommandValue", -5f);
        I.Set("CommandName", CommandName.Frequency);
        string[] names = { "MinCommand", "MaxCommand", "CommandStep", "CommandValue", "CommandNameImp" };
        Assert.Equal(new object[] { 0f, 127f, 0.3f, 0f, CommandNameImp.Frequency }, names.Select(I.Get));
        // Setting the Imperial-named setting also switches CommandName to Speed and applies its
        // range of -2500..2500.
        I.Set("CommandNameImp", CommandNameImp.Speed);
        Assert.Equal(new object[] { -2500f, 2500f, 0.3f, 0f, CommandNameImp.Speed }, names.Select(I.Get));
        Assert.Equal(CommandName.Speed, I.Get("CommandName"));
        Assert.Equal(2500f, I.Panel.FirstKnobButton.MaxValue);
    });

    [Fact]
    public void UnitsConvertTorqueBetweenSiAndImperialOnly() => instrument.Run(() =>
    {
        I.Reset();
        // 1 N·m: its Imperial value, 8.85, is above the SI maximum of 3 on the way back.
        I.Ui(() => { I.S["CommandName"].Value = CommandName.Torque; I.S["CommandValue"].Value = 1f; });
        I.Proxy.UnitsChanged((int)Units.Imperial);
        // Each bound, the step and the value are multiplied by 8.850744. For example, the SI
        // maximum of 3 becomes 26.55 and the step of 0.3 becomes 2.655.
        Assert.Equal(3 * 8.850744, (float)I.Get("MaxCommand"), 3);
        Assert.Equal(-3 * 8.850744, (float)I.Get("MinCommand"), 3);
        Assert.Equal(0.3 * 8.850744, (float)I.Get("CommandStep"), 3);
        Assert.Equal(8.850744, (float)I.Get("CommandValue"), 3);
        Assert.Equal(3 * 8.850744, I.Panel.FirstKnobButton.MaxValue, 3);
        // In Imperial units the Imperial preset list is shown in place of the SI one.
        Assert.True(I.S["CommandNameImp"].Visible && !I.S["CommandName"].Visible);
        I.Proxy.UnitsChanged((int)Units.SI);
        Assert.Equal(3, (float)I.Get("MaxCommand"), 4);
        // A result of 1, not the maximum of 3, shows that the value is converted together with its
        // range rather than clamped before the conversion.
        Assert.Equal(1, (float)I.Get("CommandValue"), 4);
        // Wind speed likewise: 10 m/s is 22.4 mph, above the SI maximum of 12.
        I.Ui(() => { I.S["CommandName"].Value = CommandName.WindSpeed; I.S["CommandValue"].Value = 10f; });
        I.Proxy.UnitsChanged((int)Units.PartialImperial);
        I.Proxy.UnitsChanged((int)Units.SI);
        Assert.Equal(10, (float)I.Get("CommandValue"), 3);
        object max = I.Get("MaxCommand");
        I.Proxy.UnitsChanged((int)Units.PartialSI);
        // Going from SI to PartialSI converts nothing, so the maximum reads back exactly as it
        // was.
        Assert.Equal(max, I.Get("MaxCommand"));
    });

    [Fact]
    public void SettingsSavedThroughTheProxyAreRestored() => instrument.Run(() =>
    {
        I.Reset();
        I.Ui(() =>
        {
            I.S["CommandName"].Value = CommandName.Speed;
            I.S["CommandValue"].Value = 1000f;
            I.S["Waveform"].Value = Waveform.Triangle;
            I.Form.Location = new Point(40, 30);
        });
        // The saved record stores CommandName and Waveform as ints. MaxCommand holds 2500, which
        // comes from the Speed preset rather than from a value set here.
        var saved = (LVAnalogOutputSerializable)I.Proxy.GetSettings();
        Assert.Equal(new object[] { (int)CommandName.Speed, 2500f, 1000f, (int)Waveform.Triangle },
            new object[] { saved.CommandName, saved.MaxCommand, saved.CommandValue, saved.Waveform });
        Assert.Equal(I.Ui(() => I.Form.Size), saved.WindowSize);
        Assert.Equal(I.Ui(() => I.Form.Location), saved.WindowLocation);

        I.Reset();
        I.Ui(() => I.Form.Location = new Point(0, 0));
        I.Proxy.SetSettings(saved, "");
        I.Ui(() => { }); // the record is applied with BeginInvoke on the UI thread: wait for it
        Assert.Equal(new object[] { CommandName.Speed, 2500f, 1000f, Waveform.Triangle },
            new[] { "CommandName", "MaxCommand", "CommandValue", "Waveform" }.Select(I.Get));
        Assert.Equal(saved.WindowLocation, I.Ui(() => I.Form.Location));
    });

    [Fact]
    public void LanguageChangeTranslatesThePanel() => instrument.Run(() =>
    {
        I.Reset();
        try
        {
            // The finally block restores English, so that a failing assert does not leave the
            // shared instrument in French.
            I.Proxy.SetLanguage("fr");
            Assert.Equal("Marche/Arrêt", I.Ui(() => I.Panel.LabelStartStop.Text));
            // The application's first setting holds the chosen language.
            Assert.Equal("fr", LVApp.GetApp(typeof(LVAnalogOutput)).Settings[0].Value);
        }
        finally
        {
            I.Proxy.SetLanguage("en");
        }
        Assert.Equal("Start/Stop", I.Ui(() => I.Panel.LabelStartStop.Text));
    });

    [Fact]
    public void TableListsTheVisibleSettingsAndThePresentOutput() => instrument.Run(() =>
    {
        I.Reset();
        I.Set("CommandValue", 2.5f);
        string id = null, name = null;
        ArrayList settings = null, data = null;
        I.Proxy.GetTableSetting(ref id, ref name, ref settings);
        I.Proxy.GetTableData(ref data);
        Assert.Equal("LVAnalogOutput1 Analog Output 1", id + " " + name);
        // With DC there are nine visible settings and a single data row. The row pairs the command
        // label and its unit with the present value.
        Assert.Equal(9, settings.Count);
        Assert.Contains(settings.Cast<string[]>(), e => e[1] == "Voltage");
        Assert.Equal(new[] { "Voltage (V)", "2.5" }, (string[])data.Cast<object>().Single());

        I.Set("Function", FunctionType.Shape);
        I.Proxy.GetTableSetting(ref id, ref name, ref settings);
        I.Proxy.GetTableData(ref data);
        // With Shape the table shrinks to five settings, and the data has one row each for
        // waveform, frequency, amplitude and status.
        Assert.Equal(5, settings.Count);
        Assert.Equal(new[] { "Sine", "30", "5", "Stopped" }, data.Cast<string[]>().Select(e => e[1]));
        Assert.Same(I.Form.AnalogOutputSettingsPanel, LVAnalogOutput.GetApp().Module.SettingsPanel);
    });

    [Fact]
    public void IndexAndConnectionStateAnswerTheHost() => instrument.Run(() =>
    {
        // No Reset is needed here, because this test touches only the index and the connection
        // state, which Reset leaves alone.
        Assert.Equal(0, I.Proxy.GetIndex());
        I.Proxy.SetConnectionState("SN1", LVEmsGlobal.ConnectionState.Connected);
        Assert.Equal(LVEmsGlobal.ConnectionState.Connected, I.Proxy.GetConnectionState());
        // The window shows the serial number joined to the state.
        Assert.NotNull(I.Ui(() => I.Find(I.Form, c => c.Text == "SN1: Connected"))); // shown on the window
    });

    [Fact]
    public void RangesTurnedUpsideDownAreRefusedWithAMessage() => instrument.Run(() =>
    {
        I.Reset();
        const string max = "The maximum value cannot be lower than the minimum value.";
        const string min = "The minimum value cannot be higher than the maximum value.";
        // Each inverted entry is refused and keeps its old value. -20 is below the minimum of -10,
        // and 20 is above the maximum of 10. The minimum voltage of 5 is accepted, but the maximum
        // voltage of 0 is then below it.
        I.Set("MaxCommand", -20f);
        I.Set("MinCommand", 20f);
        I.Set("VoltageForMinCommand", 5f);
        I.Set("VoltageForMaxCommand", 0f);
        Assert.Equal(new object[] { 10f, -10f, 5f, 10f },
            new[] { "MaxCommand", "MinCommand", "VoltageForMinCommand", "VoltageForMaxCommand" }.Select(I.Get));
        // Both voltages are set in one UI call: -10 for the minimum, then 0 for the maximum above
        // it, and both are accepted.
        I.Ui(() => { I.S["VoltageForMinCommand"].Value = -10f; I.S["VoltageForMaxCommand"].Value = 0f; });
        // 5 is above the maximum voltage of 0, so it is refused. That refusal raises the fourth
        // message box.
        I.Set("VoltageForMinCommand", 5f);
        Assert.Equal(-10f, I.Get("VoltageForMinCommand"));
        Assert.Equal(new[] { max, min, max, min }, I.MessageBoxes);
    });

    [Fact]
    public void CommandValueIsHeldWithinTheCommandRange() => instrument.Run(() =>
    {
        I.Reset();
        // 50 is clamped to the maximum of 10. Lowering the maximum to 5 then pulls the held value
        // down with it.
        I.Set("CommandValue", 50f);
        Assert.Equal(10f, I.Get("CommandValue"));
        I.Set("MaxCommand", 5f);
        Assert.Equal(5f, I.Get("CommandValue"));
        I.Set("CommandValue", 50f);
        Assert.Equal(5f, I.Get("CommandValue"));
        I.Set("CommandValue", -8f);
        // Raising the minimum to -2 pulls the held -8 up to -2.
        I.Set("MinCommand", -2f);
        Assert.Equal(-2f, I.Get("CommandValue"));
        I.Set("CommandValue", -50f);
        Assert.Equal(-2f, I.Get("CommandValue"));
        I.Set("Frequency", 150f);
        Assert.Equal(100f, I.Get("Frequency"));
        // Clamping into range happens silently, unlike the refusal of inverted ranges, which shows
        // a message box.
        Assert.Empty(I.MessageBoxes);
    });

    [Fact]
    public void VoltagesMapTheCommandOntoTheDeviceRange() => instrument.Run(() =>
    {
        I.Reset();
        // Command 0 of -10..10 onto 0..10 V is 5 V, raw (15 / 20) * 4095 = 3071.
        Assert.Contains("AO1 value 3071", I.Device(() => I.S["VoltageForMinCommand"].Value = 0f));
    });
}
