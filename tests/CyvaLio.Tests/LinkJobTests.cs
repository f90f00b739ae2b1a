/*
 * Drives the program's std commands, the shared Modbus front end and the Bluetooth link against
 * device processes started per test, then asserts what each exchange leaves in variables,
 * registers and tables. StandIn launches a process on a new pair of ports, waits for its ready
 * line and returns the program's end. Dispose kills every process started this way. Run turns a
 * std command's Completed event into an awaited result. A Modbus call is first set up by a
 * Commands method and then sent by its matching Send delegate, and Done polls the shared result
 * until it settles. All Modbus helpers work on the one MC608 register table and the shared
 * register objects, so a block is zeroed before it is read back, and a write is confirmed only by
 * reading it from the device again.
 */
using System.Diagnostics;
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
/// The link and home page jobs as ConnectionManager, the home page and the tool windows send
/// them: the same classes and arguments, over a device stand-in of their own. Those classes hold WPF
/// fields and cannot load on Linux; what they do with each answer is followed by reading.
/// </summary>
[Collection("Device")]
public sealed class LinkJobTests(DeviceFixture device) : IDisposable
{
    /// <summary>
    /// Every process started by StandIn during one test, so that Dispose can end them whether or
    /// not the test passed.
    /// </summary>
    readonly List<Process> standIns = new();

    /// <summary>
    /// Kills each process and waits for its exit, so the next test in the collection does not meet
    /// a process still holding an old pair.
    /// </summary>
    public void Dispose() => standIns.ForEach(p => { p.Kill(); p.WaitForExit(); });

    /// <summary>A stand-in of its own on a new pair: the program's end of it.</summary>
    string StandIn(string options)
    {
        (string dev, string app) = device.NewPair();
        // The path of the device program comes from the test assembly's DeviceStandIn metadata;
        // First throws if that entry is absent.
        string dll = typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DeviceStandIn").Value;
        // Standard output is redirected only so the process's ready line can be read back below.
        standIns.Add(Process.Start(new ProcessStartInfo("dotnet", $"{dll} {dev} {options}") { RedirectStandardOutput = true }));
        // Blocks until the process prints "ready", so that no command is sent before the device
        // end is listening.
        Assert.Equal("ready", standIns[^1].StandardOutput.ReadLine());
        return app;
    }

    static async Task<CommandResult> Run(Command cmd)
    {
        // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
        // thread that raises Completed; TrySetResult ignores any later raise.
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        // WaitAsync throws TimeoutException after 60 seconds, so a command that never completes
        // fails the test instead of hanging it.
        CommandCompletedEventArgs e = await done.Task.WaitAsync(TimeSpan.FromSeconds(60));
        Assert.Null(e.Error);
        return e.Result;
    }

    static async Task Ok(Command cmd) => Assert.Equal(CommandResultOutcomes.CommandSuccess, (await Run(cmd)).Outcome);

    /// <summary>
    /// Floats give 4 bytes, doubles 8, and anything else is unboxed as uint, so a caller must pass
    /// 150u and not 150, because a boxed int would throw InvalidCastException.
    /// </summary>
    static string Hex(object v) => Convert.ToHexString(v switch { float f => BitConverter.GetBytes(f), double d => BitConverter.GetBytes(d), _ => BitConverter.GetBytes((uint)v) });

    /// <summary>Stand-in options putting value (float, double or uint) into registers from address, low word first.</summary>
    static string Regs(string table, int address, object v)
    {
        // Round-trips through Hex to get the value's bytes in machine order; on a little-endian
        // machine 1.25f yields 4 bytes and so two registers.
        byte[] b = Convert.FromHexString(Hex(v));
        // Each byte pair becomes one register option, e.g. Regs("ireg", 6, 1234.5) emits four
        // options for addresses 6 to 9, the lowest word at 6.
        return string.Join(" ", Enumerable.Range(0, b.Length / 2).Select(i => $"--{table} {address + i}={BitConverter.ToUInt16(b, 2 * i)}"));
    }

    static Commands Mb => Commands.Instance;
    /// <summary>
    /// The one register table that every Read, Write and ReadBack below fills and checks.
    /// </summary>
    static ushort[,] Table => MC608.Instance.Registers;

    /// <summary>Sends with the shared Modbus front end; the outcome once it is no longer running.</summary>
    static async Task<R> Done(Func<Protocol.ModbusCommandResult> result, Action send)
    {
        // The result held before sending, so a result left over from an earlier call is not taken
        // as this call's outcome.
        Protocol.ModbusCommandResult before = result();
        send();
        // Polls every 20 ms for at most 500 rounds, about 10 seconds, before giving up with
        // TimeoutException.
        for (int i = 0; i < 500; i++, await Task.Delay(20))
            if (result() is { } r && r != before && r.Result != R.running) return r.Result;
        throw new TimeoutException();
    }

    static Task<R> Read(commPortHandler port, ModbusRegister first, ModbusRegister last)
    {
        // Sets up the read of the block from first to last into the shared table; Done then sends
        // it and waits for the outcome.
        Mb.ReadRegisters(port, Table, 1, first, last, 3, Commands.SendMode.Normal);
        return Done(() => Mb.ReadRegisters_CommandResult, Mb.ReadRegistersSend);
    }

    static Task<R> Write(commPortHandler port, ModbusRegister first, ModbusRegister last)
    {
        // Sets up the write of the block from the shared table; the matching Send delegate passed
        // to Done performs it.
        Mb.WriteRegisters(port, Table, 1, first, last, 30, Commands.SendMode.Normal);
        return Done(() => Mb.WriteRegisters_CommandResult, Mb.WriteRegistersSend);
    }

    /// <summary>A register block cleared in the table, then read back from the device.</summary>
    static async Task ReadBack(commPortHandler port, ModbusRegister first, ModbusRegister last)
    {
        // Zeroes every table cell of the block, from first.address through last.address_end, so
        // that a later assertion cannot pass on values left over from the write or from an earlier
        // test.
        for (int a = first.address; a <= last.address_end; a++) Table[first.cmd, a] = 0;
        Assert.Equal(R.success, await Read(port, first, last));
    }

    commPortHandler ModbusPort(string options)
    {
        // Modbus ports here run at 9600 with no handshake, unlike the std links at 76800.
        var port = new commPortHandler(StandIn(options), 9600) { HandShake = Handshake.None };
        Assert.True(port.open());
        return port;
    }

    [Fact]
    public async Task StdConnectIdentifiesReadsParametersAndPolls()
    {
        // Hex(150u)[..4] keeps the first four hex digits; on a little-endian machine these are
        // "9600", the low 16 bits of 150, which the SEE_DIAMETER assertion later reads back as
        // "150".
        string app = StandIn($"--ram 9=A501 --var 109={Hex(150u)[..4]} --ram 0={Hex(1.25f)} --ram 6={Hex(42.5)} --errors 0x4");
        commPortHandler port = new commPortHandler(app, 76800);

        // Identify: the board id of HW_INFO is the running key and names the parameter file.
        var hw = new HW_INFO();
        await Ok(new ReadRAM(port) { Variable = hw });
        // The board id read from HW_INFO must match the MC406 running key before that parameter
        // file is loaded.
        Assert.Equal(Parameters.RunningKeys.MC406, (Parameters.RunningKeys)hw.BoardId);
        var list = Parameters.Instance.LoadXmlFile(Path.Combine(AppContext.BaseDirectory, "settings", "MC406.xml"));
        foreach (ParameterView p in list)
            await Ok(new ReadEEPROM(port) { Variable = p.Info });
        Assert.Equal("150", list.Single(p => p.Name == "SEE_DIAMETER").Info.ValAsString);

        // Polling: the errors, then the measure bundle as InitMeasureBundles builds it.
        var errors = new GetTargetErrors(port, Parameters.RunningKeys.MC406);
        await Ok(errors);
        Assert.Equal(["Flow Max"], errors.Params.ErrorCodeList.Select(c => c.Description));
        // Bundle id 0x10000, as also used by the home page test and the port monitor test.
        var bundle = new ReadVarBundle { BundleId = 0x10000 };
        ITargetVariable[] measures = [new FRATE_MS(), new FRATE_UTTB(), new FRATE_PERC(), new ICOIL_MA(), new TPACC_M3(), new TNACC_M3(), new PPACC_M3(), new PNACC_M3()];
        foreach (ITargetVariable v in measures) bundle.BundleSet.Add(v.Name, v);
        bundle.setPortHandler(port);
        await Ok(bundle);
        // Index 0 is FRATE_MS and index 6 is PPACC_M3, matching the --ram 0 float and --ram 6
        // double given to the device.
        Assert.Equal((1.25f, 42.5), (((FRATE_MS)measures[0]).Value, ((PPACC_M3)measures[6]).Value));

        // No device: the identify read ends in a timeout, which Poll counts as a failed round.
        var silent = new ReadRAM(new commPortHandler(device.NewPair().app, 76800) { Retry = 1, ReadTimeout = 300 }) { Variable = new HW_INFO() };
        var done = new TaskCompletionSource<CommandCompletedEventArgs>();
        silent.Completed += (s, e) => done.TrySetResult(e);
        silent.send();
        // A read with no answer completes with a TimeoutException in Error, not with an outcome,
        // which is why Run, which asserts that Error is null, is not used here.
        Assert.IsType<TimeoutException>((await done.Task.WaitAsync(TimeSpan.FromSeconds(20))).Error);
    }

    [Fact]
    public async Task Mc608ConnectReadsTheMapAndDownloadsNewLogRows()
    {
        commPortHandler port = ModbusPort($"--hreg 3=3 --hreg 4=3 --hreg 258=3 --hreg 259=8 {Regs("ireg", 0, 1.25f)} {Regs("ireg", 6, 1234.5)} " +
            $"{Regs("ireg", 0x1C, 23u)} --ireg 22=4 --log-rows 25 --flow 2.5 --fw 308 --log-start {DeviceFixture.Start}");

        // The start-up reads and the measures, in ConnectionManager's order.
        (ModbusRegister, ModbusRegister)[] blocks = [(Registri_CMD3_16.Release_ModBus, Registri_CMD3_16.ResetTotN),
            (Registri_CMD3_16.DLoggerPage, Registri_CMD3_16.CALIBR_VOLTAGE), (Registri_CMD3_16.COIL_ON_1_WAIT, Registri_CMD3_16.GSM_Enable),
            (Registri_CMD4.ErrorState, Registri_CMD4.ErrorState), (Registri_CMD4.Measure_m_s, Registri_CMD4.ExpPression)];
        // The blocks are read in order, each awaited before the next, and all must succeed before
        // the parameters are decoded.
        foreach ((ModbusRegister first, ModbusRegister last) in blocks)
            Assert.Equal(R.success, await Read(port, first, last));
        MC608 mc = MC608.Instance;
        mc.AccViewUnit = 0;
        // Decodes the freshly read registers into the MC608 fields checked next; AccViewUnit is
        // set first because AccView is checked against the double given to input registers 6 to 9.
        mc.UpdateMC608Params(false, false);
        Assert.Equal((1.25f, "L", "h", 23u, 4), (mc.FlowMs.Value, mc.FlowUnit.ValAsString, mc.FlowTimebase.ValAsString, mc.LogLastRow.Value, (int)MC608.GetErrorState));
        Assert.Equal(1234.5.ToString("F3"), mc.AccView);

        // First change of the last row after connecting: the newest ten rows (DownloadMBLog), from a row inside a page.
        int ver = mc.FwVersion.Value * 100 + mc.FwRevision.Value;
        // Starts at LogLastRow minus 10, i.e. 23 minus 10 gives 13, and asks for 10 rows, hence
        // the timestamps Start plus 13 to 22 hours.
        Mb.ReadDataLog(port, ver, mc.LogLastRow.Value - 10, 10, 3);
        Assert.Equal(R.success, await Done(() => Mb.ReadDataLog_CommandResult, Mb.ReadDataLogSend));
        mc.DataRecordsMB.Clear();
        mc.DataRecordsMB.AddRange(Protocol.Instance.Rows);
        Assert.Equal(Enumerable.Range(13, 10).Select(n => DateTime.Parse(DeviceFixture.Start).AddHours(n)), mc.DataRecordsMB.Select(r => r.Timestamp));
        // The last row downloaded is row 22, and it is expected to hold 2.5 times 22, i.e. 55.
        Assert.Equal(2.5f * 22, mc.DataRecordsMB[^1].TotalPositive);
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
        // Polls until the scan stops reporting Running, with the characters received collected in
        // scan.
        while (await port.BT_SearchDevice(scan, 10) == commPortHandler.BTSearchStates.Running) { }
        List<BluetoothDevice> found = new();
        // The scan text is split into lines on CRLF; false is the unfiltered mode, so the phone is
        // listed as well as the MC406.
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
        // Reopens the port only if it is no longer open after the read, before the dongle is told
        // to disconnect.
        Assert.True(port.IsOpen || port.open());
        Assert.True(await port.BT_Disconnect());
        // The factory page's Reset dongle: CloseBluetoothConnection(Restart) resets it after its AT check.
        Assert.True(await port.BT_Reset());
        port.close();
    }

    /// <summary>Writes the block, clears it in the table and reads it back.</summary>
    static async Task SavedReadsBack(commPortHandler port, ModbusRegister first, ModbusRegister last)
    {
        // The write must succeed before the block is zeroed and read back; the readback then shows
        // that the device stored the values, not that the table kept them.
        Assert.Equal(R.success, await Write(port, first, last));
        await ReadBack(port, first, last);
    }

    [Fact]
    public async Task HomeResetsCountersAndSavesTheMc608Settings()
    {
        // Std: the reset runs as an operation (OperationDialogParams) until the device reports it done.
        string app = StandIn($"--ram 6={Hex(42.5)} --ram 4={Hex(900.0)} --op-seconds 0.2");
        // Runs the bundle again and sums the two counters, so 42.5 plus 900.0 gives 942.5 before
        // any reset.
        async Task<double> Counter(ReadVarBundle b, PPACC_M3 par, TPACC_M3 tot) { await Ok(b); return par.Value + tot.Value; }
        var (par, tot) = (new PPACC_M3(), new TPACC_M3());
        var bundle = new ReadVarBundle { BundleId = 0x10000 };
        bundle.BundleSet.Add(par.Name, par);
        bundle.BundleSet.Add(tot.Name, tot);
        bundle.setPortHandler(new commPortHandler(app, 76800));
        Assert.Equal(942.5, await Counter(bundle, par, tot));
        // Each operation gets its own handler on the same link; after the partial reset only the
        // total of 900.0 remains, and after the total reset the sum is 0.
        await Ok(new Operation(new commPortHandler(app, 76800)) { OperationCode = BoardOperation.ResetPartialPositive });
        Assert.Equal(900.0, await Counter(bundle, par, tot));
        await Ok(new Operation(new commPortHandler(app, 76800)) { OperationCode = BoardOperation.ResetTotalPositive });
        Assert.Equal(0.0, await Counter(bundle, par, tot));

        // MC608: the counter reset request, then pulse, units, cut-off and sensor data.
        commPortHandler port = ModbusPort("");
        // 15 << 8 | 86 is 0x0F56, the value asserted later in ResetTotN after reading it back.
        Mb.SendFunction(port, 1, Registri_CMD3_16.ResetTotN.address, [15 << 8 | 86], 1, Commands.SendMode.Normal);
        Assert.Equal(R.success, await Done(() => Mb.SendFunction_CommandResult, Mb.SendFunctionSend));
        MC608 mc = MC608.Instance;
        (mc.PulseOutputVolume.Value, mc.PulseLength.Value, mc.PulseOutputTechUnit.Value) = (2.5f, 50, 3);
        (mc.FlowUnit.Value, mc.FlowTimebase.Value, mc.ACCUnit.Value, mc.FilterCutOff.Value) = (5, 3, 5, 2);
        (mc.SensorId.Value, mc.SensorDiameter.Value, mc.KaRatio.Value) = ("S-123", 80, 1.02f);
        // Pushes the field values set above into the registers before the blocks are written.
        mc.UpdateRegisters();
        await SavedReadsBack(port, Registri_CMD3_16.VpulseUT, Registri_CMD3_16.MaxPulsesFreq);
        await SavedReadsBack(port, Registri_CMD3_16.VflowUT, Registri_CMD3_16.VaccUT);
        await SavedReadsBack(port, Registri_CMD3_16.CutOffPercent, Registri_CMD3_16.CutOffPercent);
        await SavedReadsBack(port, Registri_CMD3_16.Serial_convert, Registri_CMD3_16.Diametro_sensore);
        await SavedReadsBack(port, Registri_CMD3_16.KA_main, Registri_CMD3_16.KA_main);
        // ResetTotN is only read back, not written, so its value reflects what SendFunction wrote.
        await ReadBack(port, Registri_CMD3_16.ResetTotN, Registri_CMD3_16.ResetTotN);
        mc.UpdateMC608Params(false, true);
        Assert.Equal((2.5f, (ushort)50, "L", "m3", "h", (ushort)2), (mc.PulseOutputVolume.Value, mc.PulseLength.Value, mc.PulseOutputTechUnit.ValAsString, mc.ACCUnit.ValAsString, mc.FlowTimebase.ValAsString, mc.FilterCutOff.Value));
        // The sensor id is compared with trailing NULs trimmed, because it comes back in a
        // fixed-size register block.
        Assert.Equal(("S-123", (ushort)80, 1.02f, (ushort)0x0F56), (mc.SensorId.Value.TrimEnd('\0'), mc.SensorDiameter.Value, mc.KaRatio.Value, Registri_CMD3_16.ResetTotN.Reg_value));
        port.close();
    }

    [Fact]
    public async Task DevicePasswordWrittenReadsBack()
    {
        string app = StandIn("--var 56=D2040000");
        var pwd = (WritableUInt32TargetVariable)Parameters.Instance.LoadXmlFile(Path.Combine(AppContext.BaseDirectory, "settings", "MC406.xml"))
            .Single(p => p.Name == "EE_PASSWORD").Info;
        await Ok(new ReadEEPROM(new commPortHandler(app, 76800)) { Variable = pwd });
        Assert.Equal(1234u, pwd.Value);
        pwd.Value = 4321;
        await Ok(new WriteEEPROM(new commPortHandler(app, 76800)) { Variable = pwd });
        pwd.Value = 0;
        await Ok(new ReadEEPROM(new commPortHandler(app, 76800)) { Variable = pwd });
        Assert.Equal(4321u, pwd.Value);
    }

    [Fact]
    public async Task Mc608ClockRegistersWrittenReadBack()
    {
        commPortHandler port = ModbusPort("");
        DateTime t = new DateTime(2031, 5, 6, 7, 8, 9);
        (Registri_CMD3_16.TIME_Week_Day.MSB_Byte, Registri_CMD3_16.TIME_Week_Day.LSB_Byte) = ((byte)t.DayOfWeek, (byte)t.Day);
        (Registri_CMD3_16.TIME_Month_Year.MSB_Byte, Registri_CMD3_16.TIME_Month_Year.LSB_Byte) = ((byte)t.Month, (byte)(t.Year - 2000));
        (Registri_CMD3_16.TIME_Hour_GMT.MSB_Byte, Registri_CMD3_16.TIME_Hour_GMT.LSB_Byte) = ((byte)t.Hour, 108);
        (Registri_CMD3_16.TIME_Minute_Second.MSB_Byte, Registri_CMD3_16.TIME_Minute_Second.LSB_Byte) = ((byte)t.Minute, (byte)t.Second);
        // The four clock registers are written and read back as one block, from TIME_Week_Day to
        // TIME_Minute_Second.
        await SavedReadsBack(port, Registri_CMD3_16.TIME_Week_Day, Registri_CMD3_16.TIME_Minute_Second);
        // Rebuilds the date only from the day, month, year, hour, minute and second bytes; the
        // weekday byte and the low byte of TIME_Hour_GMT are not compared.
        Assert.Equal(new DateTime(Registri_CMD3_16.TIME_Month_Year.LSB_Byte + 2000, Registri_CMD3_16.TIME_Month_Year.MSB_Byte, Registri_CMD3_16.TIME_Week_Day.LSB_Byte,
            Registri_CMD3_16.TIME_Hour_GMT.MSB_Byte, Registri_CMD3_16.TIME_Minute_Second.MSB_Byte, Registri_CMD3_16.TIME_Minute_Second.LSB_Byte), t);
        port.close();
    }

    [Fact]
    public async Task ZeroFindRunsUntilTheDeviceReportsItDone()
    {
        // ToolsWindowViewModel: Timeout -1 (no read limit) on the link's port, then the operation.
        var port = new commPortHandler(StandIn("--op-seconds 1"), 76800) { ReadTimeout = -1 };
        var watch = Stopwatch.StartNew();
        await Ok(new Operation(port) { OperationCode = BoardOperation.ZEROFIND });
        // 0.9 seconds rather than 1 leaves room for timer resolution.
        Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(0.9));
    }

    [Fact]
    public async Task Mc608FullScaleDiameterAndKaWrittenReadBack()
    {
        commPortHandler port = ModbusPort("");
        (Registri_CMD3_16.VflowUT.Reg_value, Registri_CMD3_16.VflowTB.Reg_value) = (3, 2);   // L/min
        // With the flow unit and timebase set to L/min above, 120 m3/h becomes 120000 L/h, i.e.
        // 2000 L/min, which is the register value expected next.
        MC608.Portata.Full_Scale_M3h = 120;
        Assert.Equal(2000f, Registri_CMD3_16.FullScale_m3.Float_Modbus);
        await SavedReadsBack(port, Registri_CMD3_16.FullScale_m3, Registri_CMD3_16.FullScale_m3);
        MC608.Sensore.Diametro = 125;
        await SavedReadsBack(port, Registri_CMD3_16.Diametro_sensore, Registri_CMD3_16.Diametro_sensore);
        MC608.Taratura.KA1_main = 0.987f;
        await SavedReadsBack(port, Registri_CMD3_16.KA_main, Registri_CMD3_16.KA_main);
        // After the readbacks, the model's properties must still give the values that were set.
        Assert.Equal((120f, (ushort)125, 0.987f), (MC608.Portata.Full_Scale_M3h, MC608.Sensore.Diametro, MC608.Taratura.KA1_main));
        port.close();
    }

    [Fact]
    public async Task FlowSimulationSetsTheTestFlowOnlyInTestMode()
    {
        // Std (FlowSimViewModel): test mode on, a flow level set and read, test mode off on closing.
        string app = StandIn("");
        commPortHandler Port() => new commPortHandler(app, 76800);
        await Ok(new TestMode420mA(Port(), Parameters.RunningKeys.MC406) { Mode = TestMode420mA.test_mode.Test420mA });
        var status = new GetTestMode420mAStatus(Port(), Parameters.RunningKeys.MC406);
        await Ok(status);
        Assert.Equal(GetTestMode420mAStatus.test_mode.flow_simulation, status.Status);
        await Ok(new Set420mATestFlowLev(Port(), Parameters.RunningKeys.MC406) { FlowLevel = 7.5f });
        var level = new Get420mATestFlowLev(Port(), Parameters.RunningKeys.MC406);
        await Ok(level);
        Assert.Equal(7.5f, level.FlowLevel);
        await Ok(new TestMode420mA(Port(), Parameters.RunningKeys.MC406) { Mode = TestMode420mA.test_mode.no_test });
        // With test mode off, setting a flow level completes without an error but with the outcome
        // CommandFailed.
        Assert.Equal(CommandResultOutcomes.CommandFailed, (await Run(new Set420mATestFlowLev(Port(), Parameters.RunningKeys.MC406) { FlowLevel = 1 })).Outcome);

        // MC608 (FlowSimulationMC608): the simulation command with its percentage, then off.
        commPortHandler port = ModbusPort("");
        // The simulation is switched on with 40 and then off with 0, each command awaited before
        // the next.
        foreach ((Command_mdb cmd, byte value) in new[] { (Comandi.ENABLE_SIMUL, (byte)40), (Comandi.DISABLE_SIMUL, (byte)0) })
        {
            Mb.SendCommand(port, 1, cmd, value, 3, Commands.SendMode.Normal);
            Assert.Equal(R.success, await Done(() => Mb.SendCommand_CommandResult, Mb.SendCommandSend));
        }
        // Reads the ENABLE_SIMUL address as a CMD3 register; the test expects it to still hold 40
        // after the disable command.
        var on = new Registro_mdb(Comandi.ENABLE_SIMUL.address, Info.CMD3);
        await ReadBack(port, on, on);
        Assert.Equal(40, on.Reg_value);
        port.close();
    }

    [Fact]
    public void CalculatorConvertsAndAsksForNumbers()
    {
        var calc = new ConverterCalculatorUtilities { DiameterTxt = "100", VelocityTxt = "1", FlowUnitSelected = ConverterCalculatorUtilities.FlowUnit.m3 };
        calc.Calculate(nameof(calc.FlowrateTxt));
        // 28.274 matches pi times (0.1 / 2) squared times 1 times 3600.
        Assert.Equal(("28.274", null), (calc.FlowrateTxt, calc.ResultMessage));
        calc.TempUnitSelected = ConverterCalculatorUtilities.TempUnit.s;
        calc.FlowUnitSelected = ConverterCalculatorUtilities.FlowUnit.L;
        // The flow rate is still 28.274, now taken as L per second; 0.028274 divided by the area
        // 0.0078540 gives 3.6.
        calc.Calculate(nameof(calc.VelocityTxt));
        Assert.Equal("3.6", calc.VelocityTxt);
        // Solving for the diameter from 28.274 and 3.6 must return the same 100.
        calc.Calculate(nameof(calc.DiameterTxt));
        Assert.Equal("100", calc.DiameterTxt);
        foreach (string bad in new[] { "", "abc", "-2" })
        {
            calc.VelocityTxt = bad;
            calc.FlowrateTxt = "1";
            // An empty, non-numeric or negative velocity leaves the diameter unchanged at 100 and
            // sets the message instead.
            calc.Calculate(nameof(calc.DiameterTxt));
            Assert.Equal(("100", "Enter a number greater than 0 in the other two fields"), (calc.DiameterTxt, calc.ResultMessage));
        }
    }

    [Fact]
    public async Task PortMonitorListsTheFramesOfACommandDecoded()
    {
        // Recording is turned on before the command, so both the sent frame and the answer land in
        // the monitor buffers.
        PortMonitor.Init();
        PortMonitor.MonitorOn = true;
        try
        {
            var bundle = new ReadVarBundle { BundleId = 0x10000 };
            bundle.BundleSet.Add("FRATE_MS", new FRATE_MS());
            // Uses the fixture's shared device port rather than a process of its own, with Retry
            // 1.
            bundle.setPortHandler(new commPortHandler(device.AppPort, 9600) { Retry = 1 });
            await Ok(bundle);
            Assert.Equal(("0x16: Read Variables Bundle\r\n [0x10000]\r\n", "0x17: Read Variables Bundle Answer\r\n [0x10000]\r\n"),
                (CommandsInterpreter.GetFrameDecoded(PortMonitor.MonitorOutBuffer.ToArray()), CommandsInterpreter.GetFrameDecoded(PortMonitor.MonitorInBuffer.ToArray())));
            // Clears both buffers so that the next decode sees only the write's frames.
            PortMonitor.MonitorOutBuffer.Clear();
            PortMonitor.MonitorInBuffer.Clear();
            // The write is refused by the device, so only the absence of an error is checked here,
            // not the outcome.
            await Run(new WriteEEPROM(new commPortHandler(device.AppPort, 9600) { Retry = 1 }) { Variable = new PASSWORD(1) });
            Assert.StartsWith("0x12: Write EEPROM", CommandsInterpreter.GetFrameDecoded(PortMonitor.MonitorOutBuffer.ToArray()));
            Assert.Equal("0x7F: Command refused by target\r\n", CommandsInterpreter.GetFrameDecoded(PortMonitor.MonitorInBuffer.ToArray()));
        }
        finally
        {
            // Turns recording off even on failure, so other tests do not fill the monitor buffers.
            PortMonitor.MonitorOn = false;
        }
    }
}
