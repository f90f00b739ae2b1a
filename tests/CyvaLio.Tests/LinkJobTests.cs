using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;
using UniversalConnect.StdCommands;
using UniversalConnect.Utility;
using Xunit;
using R = UniversalConnect.Modbus.Protocol.ModbusTransferResult;

namespace CyvaLio.Tests;

/// <summary>
/// The link and home page jobs (issue 8) as ConnectionManager, the home page and the tool windows send
/// them: the same classes and arguments, over a device stand-in of their own. Those classes hold WPF
/// fields and cannot load on Linux; what they do with each answer is followed by reading.
/// </summary>
[Collection("Device")]
public sealed class LinkJobTests(DeviceFixture device) : IDisposable
{
    readonly List<Process> standIns = new();

    public void Dispose() => standIns.ForEach(p => { p.Kill(); p.WaitForExit(); });

    /// <summary>A stand-in of its own on a new pair: the program's end of it.</summary>
    string StandIn(string options)
    {
        (string dev, string app) = device.NewPair();
        string dll = typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DeviceStandIn").Value;
        standIns.Add(Process.Start(new ProcessStartInfo("dotnet", $"{dll} {dev} {options}") { RedirectStandardOutput = true }));
        Assert.Equal("ready", standIns[^1].StandardOutput.ReadLine());
        return app;
    }

    static async Task<CommandResult> Run(Command cmd)
    {
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        CommandCompletedEventArgs e = await done.Task.WaitAsync(TimeSpan.FromSeconds(60));
        Assert.Null(e.Error);
        return e.Result;
    }

    static async Task Ok(Command cmd) => Assert.Equal(CommandResultOutcomes.CommandSuccess, (await Run(cmd)).Outcome);

    static string Hex(object v) => Convert.ToHexString(v switch { float f => BitConverter.GetBytes(f), double d => BitConverter.GetBytes(d), _ => BitConverter.GetBytes((uint)v) });

    /// <summary>Stand-in options putting value (float, double or uint) into registers from address, low word first.</summary>
    static string Regs(string table, int address, object v)
    {
        byte[] b = Convert.FromHexString(Hex(v));
        return string.Join(" ", Enumerable.Range(0, b.Length / 2).Select(i => $"--{table} {address + i}={BitConverter.ToUInt16(b, 2 * i)}"));
    }

    static Commands Mb => Commands.Instance;
    static ushort[,] Table => MC608.Instance.Registers;

    /// <summary>Sends with the shared Modbus front end; the outcome once it is no longer running.</summary>
    static async Task<R> Done(Func<Protocol.ModbusCommandResult> result, Action send)
    {
        Protocol.ModbusCommandResult before = result();
        send();
        for (int i = 0; i < 500; i++, await Task.Delay(20))
            if (result() is { } r && r != before && r.Result != R.running) return r.Result;
        throw new TimeoutException();
    }

    static Task<R> Read(commPortHandler port, ModbusRegister first, ModbusRegister last)
    {
        Mb.ReadRegisters(port, Table, 1, first, last, 3, Commands.SendMode.Normal);
        return Done(() => Mb.ReadRegisters_CommandResult, Mb.ReadRegistersSend);
    }

    static Task<R> Write(commPortHandler port, ModbusRegister first, ModbusRegister last)
    {
        Mb.WriteRegisters(port, Table, 1, first, last, 30, Commands.SendMode.Normal);
        return Done(() => Mb.WriteRegisters_CommandResult, Mb.WriteRegistersSend);
    }

    /// <summary>The unlock (register 1666) the factory writes need first.</summary>
    static Task<R> Unlock(commPortHandler port, ushort code = 0xD685)
    {
        Mb.SendFunction(port, 1, 1666, [code], 30, Commands.SendMode.Normal);
        return Done(() => Mb.SendFunction_CommandResult, Mb.SendFunctionSend);
    }

    /// <summary>A register block cleared in the table, then read back from the device.</summary>
    static async Task ReadBack(commPortHandler port, ModbusRegister first, ModbusRegister last)
    {
        for (int a = first.address; a <= last.address_end; a++) Table[first.cmd, a] = 0;
        Assert.Equal(R.success, await Read(port, first, last));
    }

    commPortHandler ModbusPort(string options)
    {
        var port = new commPortHandler(StandIn(options), 9600) { HandShake = Handshake.None };
        Assert.True(port.open());
        return port;
    }

    [Fact]
    public async Task StdConnectIdentifiesReadsParametersAndPolls()
    {
        string app = StandIn($"--ram 9=A501 --var 109={Hex(150u)[..4]} --ram 0={Hex(1.25f)} --ram 6={Hex(42.5)} --errors 0x4");
        commPortHandler port = new commPortHandler(app, 76800);

        // Identify: the board id of HW_INFO is the running key and names the parameter file.
        var hw = new HW_INFO();
        await Ok(new ReadRAM(port) { Variable = hw });
        Assert.Equal(Parameters.RunningKeys.MC406, (Parameters.RunningKeys)hw.BoardId);
        var list = Parameters.Instance.LoadXmlFile(Path.Combine(AppContext.BaseDirectory, "settings", "MC406.xml"));
        foreach (ParameterView p in list)
            await Ok(new ReadEEPROM(port) { Variable = p.Info });
        Assert.Equal("150", list.Single(p => p.Name == "SEE_DIAMETER").Info.ValAsString);

        // Polling: the errors, then the measure bundle as InitMeasureBundles builds it.
        var errors = new GetTargetErrors(port, Parameters.RunningKeys.MC406);
        await Ok(errors);
        Assert.Equal(["Flow Max"], errors.Params.ErrorCodeList.Select(c => c.Description));
        var bundle = new ReadVarBundle { BundleId = 0x10000 };
        ITargetVariable[] measures = [new FRATE_MS(), new FRATE_UTTB(), new FRATE_PERC(), new ICOIL_MA(), new TPACC_M3(), new TNACC_M3(), new PPACC_M3(), new PNACC_M3()];
        foreach (ITargetVariable v in measures) bundle.BundleSet.Add(v.Name, v);
        bundle.setPortHandler(port);
        await Ok(bundle);
        Assert.Equal((1.25f, 42.5), (((FRATE_MS)measures[0]).Value, ((PPACC_M3)measures[6]).Value));

        // No device: the identify read ends in a timeout, which Poll counts as a failed round.
        var silent = new ReadRAM(new commPortHandler(device.NewPair().app, 76800) { Retry = 1, ReadTimeout = 300 }) { Variable = new HW_INFO() };
        var done = new TaskCompletionSource<CommandCompletedEventArgs>();
        silent.Completed += (s, e) => done.TrySetResult(e);
        silent.send();
        Assert.IsType<TimeoutException>((await done.Task.WaitAsync(TimeSpan.FromSeconds(20))).Error);
    }

    [Fact]
    public async Task Mc608ConnectReadsTheMapAndDownloadsNewLogRows()
    {
        commPortHandler port = ModbusPort($"--hreg 3=3 --hreg 4=3 --hreg 258=3 --hreg 259=8 {Regs("ireg", 0, 1.25f)} {Regs("ireg", 6, 1234.5)} " +
            $"{Regs("ireg", 0x1C, 20u)} --ireg 22=4 --log-rows 25 --flow 2.5 --fw 308 --log-start {DeviceFixture.Start}");

        // The start-up reads and the measures, in ConnectionManager's order.
        (ModbusRegister, ModbusRegister)[] blocks = [(Registri_CMD3_16.Release_ModBus, Registri_CMD3_16.ResetTotN),
            (Registri_CMD3_16.DLoggerPage, Registri_CMD3_16.CALIBR_VOLTAGE), (Registri_CMD3_16.COIL_ON_1_WAIT, Registri_CMD3_16.GSM_Enable),
            (Registri_CMD4.ErrorState, Registri_CMD4.ErrorState), (Registri_CMD4.Measure_m_s, Registri_CMD4.ExpPression)];
        foreach ((ModbusRegister first, ModbusRegister last) in blocks)
            Assert.Equal(R.success, await Read(port, first, last));
        MC608 mc = MC608.Instance;
        mc.AccViewUnit = 0;
        mc.UpdateMC608Params(false, false);
        Assert.Equal((1.25f, "L", "h", 20u, 4), (mc.FlowMs.Value, mc.FlowUnit.ValAsString, mc.FlowTimebase.ValAsString, mc.LogLastRow.Value, (int)MC608.GetErrorState));
        Assert.Equal(1234.5.ToString("F3"), mc.AccView);

        // First change of the last row after connecting: the newest ten rows (DownloadMBLog).
        int ver = mc.FwVersion.Value * 100 + mc.FwRevision.Value;
        Mb.ReadDataLog(port, ver, mc.LogLastRow.Value - 10, 10, 3);
        Assert.Equal(R.success, await Done(() => Mb.ReadDataLog_CommandResult, Mb.ReadDataLogSend));
        mc.DataRecordsMB.Clear();
        mc.DataRecordsMB.AddRange(Protocol.Instance.Rows);
        Assert.Equal(Enumerable.Range(10, 10).Select(n => DateTime.Parse(DeviceFixture.Start).AddHours(n)), mc.DataRecordsMB.Select(r => r.Timestamp));
        Assert.Equal(2.5f * 19, mc.DataRecordsMB[^1].TotalPositive);
        port.close();
    }

    [Fact]
    public async Task BluetoothDeviceFoundConnectedUsedAndReleased()
    {
        string app = StandIn("--ram 9=A501 --bt 001122AABBCC,-62,@MC_406_0001 --bt 112233445566,-50,PHONE");
        // OpenBluetoothCom: 115200 with handshake, and the dongle named.
        var port = new commPortHandler(app, 115200) { HandShake = Handshake.RequestToSend };
        Assert.True(port.open());
        Assert.True(await port.BT_SetDongleName());
        Assert.True(await port.BT_SetProgrammingMode());
        Assert.True(await port.BT_SetScan("1"));
        Assert.True(await port.BT_StartScan());
        List<char> scan = new();
        while (await port.BT_SearchDevice(scan, 10) == commPortHandler.BTSearchStates.Running) { }
        List<BluetoothDevice> found = new();
        port.DecodeScanList(found, new string(scan.ToArray()).Split("\r\n"), false);
        // Unfiltered (home page, wizard): other devices are listed too.
        Assert.Equal([BluetoothDevice.DeviceTypes.MC406, BluetoothDevice.DeviceTypes.Unknown], found.Select(d => d.Device));
        Assert.Equal("MC_406_0001", found[0].Name);

        // Connect: the device answers std frames through the link; then the dongle hangs up.
        port.StartConnection(found[0]);
        Assert.Equal(commPortHandler.ConnectionState.Connected, await port.BT_Connect());
        var hw = new HW_INFO();
        await Ok(new ReadRAM(port) { Variable = hw });
        Assert.Equal(0xA5, hw.BoardId);
        Assert.True(port.IsOpen || port.open());
        Assert.True(await port.BT_Disconnect());
        port.close();
    }
}
