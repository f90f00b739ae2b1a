/*
 * Sends the field verificator's commands over a serial pair from DeviceFixture. A DeviceStandIn
 * process runs on the other end, with options that set the info, ADC, ADS and resistance values
 * the tests expect. Box starts that process on its first call, waits for its "ready" line and then
 * returns a new 115200-baud commPortHandler on the app end for each call. Dispose kills the
 * process. Run sends a command, waits up to 20 seconds for Completed, asserts no error and a
 * CommandSuccess outcome, and returns the command so its decoded fields can be read.
 */
using System.Diagnostics;
using System.Reflection;
using UniversalConnect;
using UniversalConnect.StdCommands;
using FieldVerificator;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// The field verificator's jobs as MainPageViewModel sends them (its own port handler at 115200), over
/// a device stand-in started as a verificator box. The view model itself holds WPF fields and cannot
/// load on Linux; what it does with each answer is followed by reading.
/// </summary>
[Collection("Device")]
public sealed class FieldVerificatorJobTests(DeviceFixture device) : IDisposable
{
    /// <summary>
    /// Stays null until the first Box call, and every later command in the same test shares it;
    /// Dispose's null checks cover tests that never start it.
    /// </summary>
    Process box;
    string boxPort;

    commPortHandler Box()
    {
        if (box == null)
        {
            (string dev, boxPort) = device.NewPair();
            string dll = typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DeviceStandIn").Value;
            // The options set what the box answers: the info fields, three ADC counts, four
            // ADS1115 raw values and eight resistances. The assertions below compare against these
            // exact values.
            box = Process.Start(new ProcessStartInfo("dotnet", $"{dll} {dev} --fv-info FV200,02.10,12345678,15/06/2025 --fv-adc 1000,2000,3000 " +
                "--fv-ads 16000,8000,0,0 --fv-res 150,1000000,1000000,1000000,50000000,50000000,50000000,50000000") { RedirectStandardOutput = true });
            // Blocks until the process prints "ready", so no command goes out before it has opened
            // its end of the pair.
            Assert.Equal("ready", box.StandardOutput.ReadLine());
        }
        // Each call builds a new handler, all on the same port name.
        return new commPortHandler(boxPort, 115200);
    }

    public void Dispose()
    {
        box?.Kill();
        box?.WaitForExit();
    }

    static async Task<T> Run<T>(T cmd) where T : Command
    {
        // RunContinuationsAsynchronously keeps the await continuation off the thread that raises
        // Completed.
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        // TrySetResult ignores any later Completed raise instead of throwing.
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        // WaitAsync throws TimeoutException after 20 seconds if Completed never fires, so the test
        // fails instead of hanging.
        CommandCompletedEventArgs e = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Null(e.Error);
        Assert.Equal(CommandResultOutcomes.CommandSuccess, ((CommandResult)e.Result).Outcome);
        return cmd;
    }

    [Fact]
    public async Task ConnectReadsTheBoxInfo()
    {
        var info = (await Run(new GetFVInfo(Box()))).FV_Info.RecievedFVInfo;
        // The model comes back padded with spaces to eight characters, while the other fields
        // match the option text exactly.
        Assert.Equal(("FV200   ", "02.10", "12345678", "15/06/2025"), (info.Model, info.FWrelease, info.SeialNumber, info.CalibrationDate));
    }

    [Fact]
    public async Task ConnectWithoutAnswerEndsInError()
    {
        // A fresh pair with no process on the device end, so nothing ever answers.
        var cmd = new GetFVInfo(new commPortHandler(device.NewPair().app, 115200));
        // Run is not used here, because it would reject the error this command is expected to end
        // with.
        var done = new TaskCompletionSource<CommandCompletedEventArgs>();
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        // GetFVInfo_Completed disconnects on this error.
        Assert.IsType<TimeoutException>((await done.Task.WaitAsync(TimeSpan.FromSeconds(20))).Error);
    }

    [Fact]
    public async Task AdcValuesAreRead()
    {
        var adc = (await Run(new GetFVadcValues(Box()))).FV_Adc.RecievedFVAdcValues;
        // The three counts come back as unsigned values equal to the --fv-adc option.
        Assert.Equal((1000u, 2000u, 3000u), (adc.ADC1_Value, adc.ADC2_Value, adc.ADC3_Value));
    }

    [Fact]
    public async Task FourTwentyAndCoilCurrentsAreRead()
    {
        var ads = (await Run(new GetFVads1115Values(Box()))).FV_ADS1115.RecievedFVads1115Values;
        Assert.Equal((16000, 8000), (ads.CH0_RawValue, ads.CH1_RawValue));
        // Raw 16000 gives 20.0 and raw 8000 gives 10.0 to three decimals, which is 0.00125 per
        // count in both cases.
        Assert.Equal(20.0, ads.CH0_CurrentValue, 3);
        Assert.Equal(10.0, ads.CH1_CurrentValue, 3);
    }

    [Fact]
    public async Task SensorTestPingDryWetAndResults()
    {
        // Each step sends a new SensorTestFV with one CommandType over a new handler.
        async Task<SensorTestFV> Send(SensorTestFV.SensorTestCmd c) => await Run(new SensorTestFV(Box()) { CommandType = c });

        // Before any test has started, Ping is answered with Standby.
        Assert.Equal(SensorTestFV.SensorTestAnswer.Standby, (await Send(SensorTestFV.SensorTestCmd.Ping)).CommandAnswer);
        Assert.Equal(SensorTestFV.SensorTestAnswer.TestInProgress, (await Send(SensorTestFV.SensorTestCmd.DryTest)).CommandAnswer);
        Assert.Equal(SensorTestFV.SensorTestAnswer.TestInProgress, (await Send(SensorTestFV.SensorTestCmd.Ping)).CommandAnswer);
        // The pause lets the box finish the dry test, so the next Ping reads TestCompleted instead
        // of TestInProgress.
        await Task.Delay(1200);
        Assert.Equal(SensorTestFV.SensorTestAnswer.TestCompleted, (await Send(SensorTestFV.SensorTestCmd.Ping)).CommandAnswer);

        SensorTestFV results = await Send(SensorTestFV.SensorTestCmd.GetResults);
        Assert.Equal(SensorTestFV.SensorTestAnswer.TestCompleted, results.CommandAnswer);
        // The three results match values from the --fv-res list.
        Assert.Equal((150f, 1e6f, 5e7f), (results.R_Coil, results.RL_DC, results.RH_TC));
        // RisultatoSensorTest grades PASS when R_Coil_min <= R_Coil <= R_Coil_max.
        var limits = new ParametriVerificator().TestSensore;
        // The coil value of 150 must fall within the default limits of a new ParametriVerificator.
        Assert.InRange(results.R_Coil, limits.R_Coil_min, limits.R_Coil_max);

        // A wet test can start once the dry test has completed.
        Assert.Equal(SensorTestFV.SensorTestAnswer.TestInProgress, (await Send(SensorTestFV.SensorTestCmd.WetTest)).CommandAnswer);
    }
}
