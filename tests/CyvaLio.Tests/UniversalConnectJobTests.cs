/*
 * Exercises the library's jobs against the device process: standard commands and retries, Modbus
 * register and data-log transfers, the Bluetooth dongle dialogue, Intel HEX firmware images with
 * their CRC, and the port monitor's frame decoding. Command-based tests complete through Run.
 * Modbus jobs are polled through Finished, because they report only through a result property on
 * the shared Commands instance. Tests that need a device that stays silent create their own
 * pseudo-terminal pair with NewPair and hold the device end themselves.
 */
using System.IO.Ports;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Memory.HexFiles;
using UniversalConnect.Modbus;
using UniversalConnect.StdCommands;
using UniversalConnect.Utility;
using UniversalConnect.Utility.CRC;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// The library's jobs, each through its own classes over a pseudo-terminal to the device stand-in.
/// </summary>
[Collection("Device")]
public class UniversalConnectJobTests(DeviceFixture device)
{
    /// <summary>
    /// Unlike the helper in the command tests, this one returns the event arguments without
    /// checking Error, so failure cases can assert on it.
    /// </summary>
    static async Task<CommandCompletedEventArgs> Run(Command cmd)
    {
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        return await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }

    commPortHandler Port() => new commPortHandler(device.AppPort, 9600) { Retry = 1 };

    [Fact]
    public async Task StdCommandsRoundTrip()
    {
        var errors = new GetTargetErrors(Port(), Parameters.RunningKeys.MC406_Key);
        Assert.Equal(CommandResultOutcomes.CommandSuccess, (await Run(errors)).Result.Outcome);
        // The fixture starts the device with --errors 0x5, and the two descriptions asserted next
        // are the ones decoded from those bits.
        Assert.Equal(5u, errors.Params.RawBits);
        Assert.Equal(new[] { "Excitation Failure", "Flow Max" }, errors.Params.ErrorCodeList.Select(c => c.Description));
        // The frame length is kept so that the rerun below can show that sending the same instance
        // again produces a frame of the same length, rather than one grown by the earlier send.
        int frame = errors.sendedBytes.Count;

        Assert.Equal(CommandResultOutcomes.CommandSuccess, (await Run(new ErrorsReset(Port()))).Result.Outcome);
        await Run(errors);
        Assert.Equal(0u, errors.Params.RawBits);
        Assert.Equal(frame, errors.sendedBytes.Count);

        var speeds = new GetLast10SpeedMeas(Port());
        Assert.Equal(CommandResultOutcomes.CommandSuccess, (await Run(speeds)).Result.Outcome);
        Assert.Equal(DeviceFixture.Speeds, speeds.Measures);
    }

    [Fact]
    public async Task NoAnswerIsRetriedThenFails()
    {
        (string dev, string app) = device.NewPair();
        using var silent = new SerialPort(dev) { ReadTimeout = 500 };
        silent.Open();
        // Nothing on the device end answers, so each of the three attempts times out after 300 ms.
        var cmd = new GetLast10SpeedMeas(new commPortHandler(app, 9600) { Retry = 3, ReadTimeout = 300 });

        CommandCompletedEventArgs e = await Run(cmd);

        Assert.IsType<TimeoutException>(e.Error);
        Assert.Null(cmd.Measures);
        byte[] sent = new byte[64];
        int n = 0;
        // Reading continues until the 500 ms read timeout, collecting every byte the three
        // attempts sent.
        try { while (true) n += silent.Read(sent, n, sent.Length - n); } catch (TimeoutException) { }
        // Three retries of a 12-byte request give 36 bytes; a different count would mean the retry
        // logic sent more or fewer frames.
        Assert.Equal(3 * 12, n);
    }

    /// <summary>
    /// Records the result object held before sending, then polls every 20 ms, up to 500 times or
    /// about 10 s, for a different result that is no longer running, because ReadRegisters and the
    /// other setup calls only prepare the job.
    /// </summary>
    static async Task<Protocol.ModbusCommandResult> Finished(Func<Protocol.ModbusCommandResult> result, Action send)
    {
        Protocol.ModbusCommandResult before = result();
        send();
        for (int i = 0; i < 500; i++, await Task.Delay(20))
            if (result() is { } r && r != before && r.Result != Protocol.ModbusTransferResult.running) return r;
        throw new TimeoutException();
    }

    [Fact]
    public async Task ModbusRegistersAndDataLog()
    {
        commPortHandler port = Port();
        Assert.True(port.open());
        Commands mb = Commands.Instance;
        // The table is indexed by command number and then register address: CMD4 reads land in row
        // 4 and CMD3 writes come from row 3.
        ushort[,] table = new ushort[5, 100];
        ModbusRegister Reg(ushort a, ushort end, byte cmd) => new ModbusRegister { address = a, address_end = end, cmd = cmd };

        mb.ReadRegisters(port, table, 1, Reg(20, 20, Info.CMD4), Reg(21, 21, Info.CMD4), 3, Commands.SendMode.Normal);
        Assert.Equal(Protocol.ModbusTransferResult.success, (await Finished(() => mb.ReadRegisters_CommandResult, mb.ReadRegistersSend)).Result);
        // Registers 20 and 21 hold the fixture's --ireg 20=1234 and --ireg 21=5678.
        Assert.Equal(new ushort[] { 1234, 5678 }, new[] { table[4, 20], table[4, 21] });

        (table[3, 10], table[3, 11], table[3, 12]) = (11, 22, 33);
        mb.WriteRegisters(port, table, 1, Reg(10, 12, Info.CMD3), Reg(12, 12, Info.CMD3), 3, Commands.SendMode.Normal);
        Assert.Equal(Protocol.ModbusTransferResult.success, (await Finished(() => mb.WriteRegisters_CommandResult, mb.WriteRegistersSend)).Result);

        // Read back through its own object; the data log below then leaves that mode in place.
        ushort[,] back = new ushort[5, 100];
        mb.ReadRegisters(port, back, 1, Reg(10, 12, Info.CMD3), Reg(12, 12, Info.CMD3), 3, Commands.SendMode.Istance);
        Assert.Equal(Protocol.ModbusTransferResult.success, (await Finished(() => mb.ReadRegisters_CommandResult, mb.ReadRegistersSend)).Result);
        Assert.Equal(new ushort[] { 11, 22, 33 }, new[] { back[3, 10], back[3, 11], back[3, 12] });

        mb.ReadDataLog(port, 308, 0, 5, 3);
        Assert.Equal(Protocol.ModbusTransferResult.success, (await Finished(() => mb.ReadDataLog_CommandResult, mb.ReadDataLogSend)).Result);
        List<Protocol.MBDataLogLine> rows = Protocol.Instance.Rows;
        Assert.Equal(5, rows.Count);
        Assert.All(rows, r => Assert.Equal(2.5f, r.Flow));
        // Rows accumulate the fixed 2.5 flow once per hour, so row 4 carries a positive total of 4
        // × 2.5 = 10 and a time four hours after Start.
        Assert.Equal(2.5f * 4, rows[4].TotalPositive);
        Assert.Equal(DateTime.Parse(DeviceFixture.Start).AddHours(4), rows[4].Timestamp);
        port.close();
    }

    [Fact]
    public async Task BluetoothDongleScanConnectDisconnect()
    {
        commPortHandler port = Port();
        Assert.True(port.open());
        Assert.True(await port.BT_SetScan("1"));
        Assert.True(await port.BT_StartScan());
        List<char> scan = new();
        commPortHandler.BTSearchStates state;
        // The loop runs until the search leaves Running, and the scan text is appended to the list
        // on each pass.
        while ((state = await port.BT_SearchDevice(scan, 10)) == commPortHandler.BTSearchStates.Running) { }
        Assert.Equal(commPortHandler.BTSearchStates.End, state);

        List<BluetoothDevice> found = new();
        port.DecodeScanList(found, new string(scan.ToArray()).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), true);
        // The fixture's third --bt entry, PHONE, does not appear in the decoded list.
        Assert.Equal(new[] { "MC_406_0001", "MC_7000_0002" }, found.Select(d => d.Name));
        Assert.Equal(new[] { BluetoothDevice.DeviceTypes.MC406, BluetoothDevice.DeviceTypes.MUT7000 }, found.Select(d => d.Device));
        // The fixture gave these two devices RSSI values of -62 and -80, which decode to Good and
        // Weak.
        Assert.Equal(new[] { "Good", "Weak" }, found.Select(d => d.RSSI));
        Assert.Equal("00:11:22:AA:BB:CC", found[0].AddressVis);

        port.StartConnection(found[0]);
        Assert.Equal(commPortHandler.ConnectionState.Connected, await port.BT_Connect());
        Assert.True(port.BT_Connected);
        Assert.True(await port.BT_Disconnect());
        Assert.False(port.BT_Connected);
        port.close();
    }

    [Fact]
    public async Task ReplyInPiecesIsJoinedAndASilentDongleEndsTheConnect()
    {
        (string dev, string app) = device.NewPair();
        using var dongle = new SerialPort(dev);
        dongle.Open();
        var port = new commPortHandler(app, 9600) { HandShake = Handshake.None };
        Assert.True(port.open());

        // The receive is started before anything is written, so it must wait across both writes,
        // 200 ms apart, to collect eight bytes.
        Task<List<byte>> reply = port.receiveDataAsync(8);
        dongle.Write("ABCD");
        await Task.Delay(200);
        dongle.Write("EFGH");
        Assert.Equal("ABCDEFGH", System.Text.Encoding.ASCII.GetString((await reply).ToArray()));

        port.StartConnection(new BluetoothDevice { Address = "001122AABBCC" });
        // The dongle end is open but never answers, so the connect has to give up on its own; the
        // 30-second limit fails the test if it hangs instead.
        Assert.Equal(commPortHandler.ConnectionState.Error, await port.BT_Connect().WaitAsync(TimeSpan.FromSeconds(30)));
        port.close();
    }

    /// <summary>
    /// Builds an Intel HEX record whose checksum is the two's complement of its byte sum. For
    /// example, Hex(0, 1) gives bytes 00 00 00 01, which sum to 1, so the checksum is FF and the
    /// record is ":00000001FF".
    /// </summary>
    static string Hex(ushort address, byte type, params byte[] data)
    {
        byte[] line = [(byte)data.Length, (byte)(address >> 8), (byte)address, type, .. data];
        return ":" + Convert.ToHexString(line) + ((byte)-line.Sum(b => b)).ToString("X2");
    }

    [Fact]
    public void FirmwareHexToImageAndBack()
    {
        string path = Path.GetTempFileName(), outPath = Path.GetTempFileName();
        byte[] code = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
        byte[] info = [0x02, 0x07, 15, 6, 24, 3, 0x34, 0x12, 0, 0, 0, 0, 9, 9, 9, 9];
        byte[] tail = [.. Enumerable.Repeat((byte)0x5A, 12), 0xFF, 0xFF, 0xFF, 0xFF];
        // The type-4 record sets the upper address to 0x0001, so the following tail record lands
        // at 0x10000, and the type-1 record ends the file.
        File.WriteAllLines(path, [Hex(0xD000, 0, code), Hex(0xD080, 0, info), Hex(0xFE00, 0, new byte[16]),
            Hex(0, 4, 0x00, 0x01), Hex(0, 0, tail), Hex(0, 1)]);

        var fw = new FwImage(new IntelHexFileReader().buildMemoryMap(path));

        Assert.True(fw.valid);
        FirmwareInfo fi = fw.firmwareInfo;
        Assert.Equal((2, 7, 15, 6, 24, 3, 0x1234), (fi.version, fi.revision, fi.day, fi.month, fi.year, fi.boardId, fi.hwVersionMask));
        Assert.Equal("02.07", fw.fwRevString);
        // 0xCBF43926 is the standard CRC-32 check value for "123456789", which pins the
        // CRC32_mc406 engine to that algorithm.
        Assert.Equal(0xCBF43926ul, new CRCengine(CRCengine.CRCCode.CRC32_mc406).crctable("123456789"u8.ToArray()));
        // The CRC covers the code block, the info block and the tail without its last four bytes;
        // the zero-filled block at 0xFE00 is not included.
        byte[] data = [.. code, .. info, .. tail[..12]];
        Assert.Equal((uint)new CRCengine(CRCengine.CRCCode.CRC32_mc406).crctable(data), fi.crc32);

        new IntelHexFileWriter().WriteMemoryMap(fw, outPath);
        List<(uint, string)> Records(MemImage img) { List<(uint, string)> l = new(); foreach (MemRecord r in img) l.Add((r.address, Convert.ToHexString(r.data.ToArray()))); return l; }
        List<(uint, string)> written = Records(new IntelHexFileReader().buildMemoryMap(outPath));
        Assert.Equal(Records(fw), written);
        // In the written file, the four 0xFF bytes at the end of the tail are replaced by the CRC
        // in BitConverter byte order.
        Assert.Equal((0x10000u, Convert.ToHexString([.. tail[..12], .. BitConverter.GetBytes(fi.crc32)])), written[^1]);
        File.Delete(path);
        File.Delete(outPath);
    }

    [Fact]
    public async Task PortMonitorDecodesSentFrame()
    {
        // PortMonitor is static and shared by every test, so it is switched off in finally even
        // when an assertion fails.
        PortMonitor.Init();
        PortMonitor.MonitorOn = true;
        try
        {
            await Run(new FileDelete(Port()) { FileIndex = 2 });
            Assert.Equal("0xFF: Delete File Command\r\n", CommandsInterpreter.GetFrameDecoded(PortMonitor.MonitorOutBuffer.ToArray()));
            Assert.Equal("0xFB: Delete File Command Answer\r\n", CommandsInterpreter.GetFrameDecoded(PortMonitor.MonitorInBuffer.ToArray()));
        }
        finally
        {
            PortMonitor.MonitorOn = false;
        }
    }
}
