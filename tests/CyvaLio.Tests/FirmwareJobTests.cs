/*
 * Runs firmware update, update-server and factory commands against a converter process on a
 * DeviceFixture serial pair and an update-server process serving a temp folder. Start records each
 * process and Temp records each temp path, so Dispose can kill the processes, delete the files and
 * clear the UpdateServerUri setting that Server writes. Port starts one converter per test
 * instance on first use and returns a 9600-baud handler each time. Run and Ok await a command's
 * Completed event with a 20-second limit. HexFile writes small Intel HEX images whose info block
 * sets the version, revision and board id, so tests can check which model and board accept an
 * image and what FW_VER or BT_FW_VER read afterwards.
 */
using System.Configuration;
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using System.Xml.Serialization;
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Memory.HexFiles;
using UniversalConnect.Modbus;
using UniversalConnect.StdCommands;
using UniversalConnect.StdCommands.constants;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// Firmware update, update server and factory page jobs, at the level beneath their windows: the same
/// classes and arguments as the pages use, over a device stand-in and the update-server stand-in. The view
/// models (CommandDialogParams, BluetoothUpdateViewModel, CommonResources) hold WPF fields and cannot load
/// on Linux; what they do with each answer is followed by reading.
/// </summary>
[Collection("Device")]
public sealed class FirmwareJobTests(DeviceFixture device) : IDisposable
{
    readonly List<Process> started = new();
    readonly List<string> temp = new();
    string devicePort;

    /// <summary>
    /// Reads the DeviceStandIn path from the test assembly's metadata and swaps in another name, so
    /// other programs are found at the same path under their own names.
    /// </summary>
    string StandIn(string name) => typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .First(a => a.Key == "DeviceStandIn").Value.Replace("DeviceStandIn", name);

    Process Start(string args)
    {
        // Redirected output lets callers read the first line each program prints, which is "ready"
        // or a URL line.
        Process p = Process.Start(new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true });
        started.Add(p);
        return p;
    }

    /// <summary>A converter (board id 3) with its Bluetooth/RS485 board (board id 4), its EEPROM jumper fitted, MID certified.</summary>
    commPortHandler Port()
    {
        if (devicePort == null)
        {
            (string dev, devicePort) = device.NewPair();
            // The options set Bluetooth board id 4, the jumper and the certification flags (read
            // back as true and Mid in the sleep test), variable 169, and NSAMP_ZERO in RAM as
            // 1E00. FactoryDebugCommandsReachTheDevice reads that RAM value as 30.
            Process p = Start($"{StandIn("DeviceStandIn")} {dev} --bt-board-id 4 --jumper 1 --certification 1 --var 169=0000803F --ram {(int)RAMAddresses.NSAMP_ZERO}=1E00");
            Assert.Equal("ready", p.StandardOutput.ReadLine());
        }
        return new commPortHandler(devicePort, 9600) { Retry = 1 };
    }

    /// <summary>The update-server stand-in on a folder, and the UpdateServerUri setting pointed at it.</summary>
    string Server(string folder)
    {
        Process p = Start($"{StandIn("UpdateServerStandIn")} {folder} --port 0");
        // The server's URL is the second space-separated word of its first output line.
        string url = p.StandardOutput.ReadLine().Split(' ')[1];
        // The value goes into the in-memory Settings.Default, where WebUpdateService.ServerUri
        // picks it up to rewrite server links (checked in the server test). Dispose resets it to
        // "".
        Settings()["UpdateServerUri"] = url;
        return url;
    }

    /// <summary>
    /// Reached by reflection: the Settings type by its full name in the application assembly, then
    /// its static Default property.
    /// </summary>
    static ApplicationSettingsBase Settings() => (ApplicationSettingsBase)typeof(WebUpdateService).Assembly
        .GetType("CyvaLio.Properties.Settings").GetProperty("Default").GetValue(null);

    public void Dispose()
    {
        Settings()["UpdateServerUri"] = "";
        foreach (Process p in started) { p.Kill(); p.WaitForExit(); }
        // The temp list holds both folders and files, so each entry is removed with the matching
        // call.
        temp.ForEach(t => { if (Directory.Exists(t)) Directory.Delete(t, true); else File.Delete(t); });
    }

    /// <summary>
    /// Unlike Ok, this does not check the outcome, so the refusal test can inspect a failed result
    /// and its message.
    /// </summary>
    static async Task<CommandResult> Run(Command cmd)
    {
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        CommandCompletedEventArgs e = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Null(e.Error);
        return e.Result;
    }

    static async Task Ok(Command cmd) => Assert.Equal(CommandResultOutcomes.CommandSuccess, (await Run(cmd)).Outcome);

    /// <summary>
    /// Casts to TargetVariable&lt;byte&gt;, so it fits only byte variables such as FW_VER, FW_REV,
    /// BT_FW_VER and BT_FW_REV; other types make the cast throw.
    /// </summary>
    static async Task<byte> Ram(commPortHandler port, ITargetVariable v)
    {
        await Ok(new ReadRAM(port) { Variable = v });
        return ((TargetVariable<byte>)v).Value;
    }

    string Temp(string path) { temp.Add(path); return path; }

    /// <summary>
    /// An Intel HEX firmware file laid out from start (code, then the info block: version, revision, date,
    /// board id, hardware mask), with the vector section and a tail holding the CRC placeholder.
    /// </summary>
    string HexFile(ushort start, ushort info, byte version, byte revision, byte board)
    {
        // Builds one record: data length, big-endian address, type, data, then a checksum that
        // makes all the bytes sum to zero modulo 256. For example, Line(0, 1) has bytes 00 00 00
        // 01 summing to 1, so its checksum is FF and the record is ":00000001FF".
        static string Line(ushort address, byte type, params byte[] data)
        {
            byte[] l = [(byte)data.Length, (byte)(address >> 8), (byte)address, type, .. data];
            return ":" + Convert.ToHexString(l) + ((byte)-l.Sum(b => b)).ToString("X2");
        }
        string path = Temp(Path.GetTempFileName());
        // Records in order: 16 zero bytes at start; the info block at info; 16 zero bytes at
        // 0xFE00; a type-4 record setting the upper address to 0x0001; 16 bytes at 0x10000 (twelve
        // 0x5A, then four 0xFF); and the end-of-file record.
        File.WriteAllLines(path, [Line(start, 0, new byte[16]), Line(info, 0, [version, revision, 1, 2, 25, board, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0, 0, 0]),
            Line(0xFE00, 0, new byte[16]), Line(0, 4, 0x00, 0x01), Line(0, 0, [.. Enumerable.Repeat((byte)0x5A, 12), 0xFF, 0xFF, 0xFF, 0xFF]), Line(0, 1)]);
        return path;
    }

    /// <summary>As UserControlFWUpdateViewModel.LoadHexFile: a file that is not laid out for the model is refused.</summary>
    static bool Loads(string file, Parameters.ConverterModels model)
    {
        // Any exception while reading the file or building the image counts as a refusal, the same
        // as valid being false.
        try { return new FwImage(new IntelHexFileReader().buildMemoryMap(file), false, model).valid; }
        catch (Exception) { return false; }
    }

    [Fact]
    public async Task ConverterFirmwareFromHexFileRunsAfterTheUpdate()
    {
        // Code at 0xD000 with the info block at 0xD080 and board id 3. It is refused for the
        // BT_RS485 layout and accepted for MC406.
        string file = HexFile(0xD000, 0xD080, 5, 3, 3);
        Assert.False(Loads(file, Parameters.ConverterModels.BT_RS485));
        var fw = new FwImage(new IntelHexFileReader().buildMemoryMap(file), false, Parameters.ConverterModels.MC406);
        Assert.True(fw.valid);

        commPortHandler port = Port();
        // Update runs first, then download. In the next test, FirmwareUpdate alone already rejects
        // a mismatched board id.
        await Ok(new FirmwareUpdate(port) { fwImage = fw });
        await Ok(new FirmwareDownload(port) { Image = fw });

        // The RAM version and revision now equal the 5 and 3 from the image's info block.
        Assert.Equal(((byte)5, (byte)3), (await Ram(port, new FW_VER()), await Ram(port, new FW_REV())));
    }

    [Fact]
    public async Task FirmwareForAnotherBoardIsRefusedUntilItsBoardIdIsCleared()
    {
        // Same layout as the converter image, but with board id 9.
        MemImage mem = new IntelHexFileReader().buildMemoryMap(HexFile(0xD000, 0xD080, 6, 1, 9));
        commPortHandler port = Port();
        CommandResult refused = await Run(new FirmwareUpdate(port) { fwImage = new FwImage(mem, false, Parameters.ConverterModels.MC406) });
        Assert.NotEqual(CommandResultOutcomes.CommandSuccess, refused.Outcome);
        // The refusal reaches the caller as a non-success outcome that carries this message.
        Assert.Contains("Board Id doesn't match", refused.Message);                           // CommandDialogParams: ChId

        // With the trailing true, the board id becomes 0, as checked next, and the converter then
        // accepts the image.
        var anyBoard = new FwImage(mem, true, Parameters.ConverterModels.M2200, true);         // FirmwareDownloadChangeId
        Assert.Equal((byte)0, anyBoard.firmwareInfo.boardId);
        await Ok(new FirmwareUpdate(port) { fwImage = anyBoard });
        await Ok(new FirmwareDownload(port) { Image = anyBoard });
        Assert.Equal((byte)6, await Ram(port, new FW_VER()));

        // Long hex lines: one record from 0xD000 holds the info block at +0x80, a contiguous one follows.
        MemRecord Rec(uint address, params byte[] data) => new MemRecord { address = address, data = data.ToList() };
        // 0x80 bytes of 0x11 followed by the 16-byte info block (version 6, board id 9), so one
        // 0x90-byte record spans both code and info.
        byte[] block = [.. Enumerable.Repeat((byte)0x11, 0x80), 6, 1, 1, 2, 25, 9, 0xFF, 0xFF, .. new byte[8]];
        // Records at 0xD000 and then at 0xD090, which follows it directly, plus 0xFE00 and the
        // tail at 0x10000.
        var longLines = new FwImage(new MemImage([Rec(0xD000, block), Rec(0xD090, new byte[16]), Rec(0xFE00, new byte[16]),
            Rec(0x10000, [.. Enumerable.Repeat((byte)0x5A, 12), 0xFF, 0xFF, 0xFF, 0xFF])]), true, Parameters.ConverterModels.M2200, true);
        // The info block is found inside the long record (version 6), and the board id is cleared
        // to 0.
        Assert.Equal((6, 0), (longLines.firmwareInfo.version, longLines.firmwareInfo.boardId));
        List<byte> code = new();
        // Enumerating the image yields its records; the first 0x80 code bytes must come out
        // unchanged.
        foreach (MemRecord r in longLines) code.AddRange(r.data);
        Assert.Equal(Enumerable.Repeat((byte)0x11, 0x80), code.Take(0x80));
    }

    [Fact]
    public async Task BluetoothBoardFirmwareGoesToTheBluetoothBoard()
    {
        // Code at 0x5000 with info at 0x5070 and board id 4, matching the --bt-board-id 4 option.
        // The MC406 layout refuses it.
        string file = HexFile(0x5000, 0x5070, 2, 9, 4);
        Assert.False(Loads(file, Parameters.ConverterModels.MC406));
        var fw = new FwImage(new IntelHexFileReader().buildMemoryMap(file), false, Parameters.ConverterModels.BT_RS485);
        commPortHandler port = Port();
        // Read before the update, to show the converter firmware is left unchanged.
        byte converterFw = await Ram(port, new FW_VER());

        await Ok(new FirmwareUpdate(port) { fwImage = fw });
        await Ok(new FirmwareDownload(port) { Image = fw });

        // The Bluetooth board now reports the image's version 2 and revision 9.
        Assert.Equal(((byte)2, (byte)9), (await Ram(port, new BT_FW_VER()), await Ram(port, new BT_FW_REV())));
        Assert.Equal(converterFw, await Ram(port, new FW_VER()));
    }

    [Fact]
    public async Task ServerVersionsAndSoftwareZipComeFromTheServer()
    {
        string folder = Temp(Directory.CreateTempSubdirectory().FullName);
        // Each line has the form key;version;date.
        File.WriteAllLines(Path.Combine(folder, "versions.txt"), ["CYVALIO;1.2.3;2025-01-15", "FIRMWARE_MC406;4.2;2025-01-10", "FIRMWARE_MC608;2.1.7;2025-02-01"]);
        using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "cyvalio_upgrade.zip"), ZipArchiveMode.Create))
            zip.CreateEntry("CyvaLio_Setup_123.Exe");
        string server = Server(folder);
        using var http = new HttpClient();

        // ServerUri rewrites the fixed URL onto the configured server, and the response body is
        // the versions list.
        string list = await http.GetStringAsync(WebUpdateService.ServerUri("http://params.vendor-updates.example/software_firmware_info/get_sw_fw_ver.php"));
        // ServerData is the answer trimmed, with "\r\n\n" removed, then split on ';'.
        var service = new WebUpdateService { ServerData = list.Trim().Replace("\r\n\n", "").Split(';') };
        // RunningKey lives on a shared singleton. It is switched to MC406 only for
        // GetServerFWData, which then takes the FIRMWARE_MC406 entry, and restored right after so
        // other tests see the earlier key.
        Parameters.RunningKeys key = Parameters.Instance.RunningKey;
        Parameters.Instance.RunningKey = Parameters.RunningKeys.MC406;
        service.GetServerFWData();
        Parameters.Instance.RunningKey = key;
        Assert.Equal(("4.2", "2025-01-10", true), (service.FWServerVersion, service.FWServerDate, service.UpdateFWAvaiable));
        (MC608.Instance.FwVersion.Value, MC608.Instance.FwRevision.Value) = (1, 5);
        // With the MC608 singleton at 1.5, the server entry "2.1.7" counts as newer. It is split
        // at its first dot into HWServerVersion "2" and FWServerVersion "1.7".
        Assert.Equal(WebUpdateService.UpdateState.NewVerisonAvaiable, service.CheckFirmwareUpdate_MC608());
        Assert.Equal(("2", "1.7"), (service.HWServerVersion, service.FWServerVersion));

        string zipUri = WebUpdateService.ServerUri("http://updates.example/software_firmware_info/cyvalio_upgrade.zip");
        // The rewritten URI must point at the local server.
        Assert.StartsWith(server, zipUri);
        using HttpResponseMessage answer = await http.GetAsync(zipUri);
        byte[] body = await answer.Content.ReadAsByteArrayAsync();
        // The server must send a Content-Length equal to the body length.
        Assert.Equal(body.Length, answer.Content.Headers.ContentLength);                       // the download can show its progress
        using var downloaded = new ZipArchive(new MemoryStream(body));
        Assert.Equal("CyvaLio_Setup_123.Exe", downloaded.Entries.Single().FullName);            // what UnzipFileAndRun starts
    }

    [Fact]
    public void ReleaseNotesShipWithTheProgramAndShowAtFirstStart()
    {
        // ReleaseNotes.txt must sit next to the application assembly.
        string dir = Path.GetDirectoryName(typeof(WebUpdateService).Assembly.Location);
        Assert.NotEmpty(File.ReadAllText(Path.Combine(dir, "ReleaseNotes.txt")));
        // The default value is stored as the string "True".
        Assert.Equal("True", Settings().Properties["ShowReleaseNotes"].DefaultValue);
    }

    [Fact]
    public async Task FactoryDebugCommandsReachTheDevice()
    {
        commPortHandler port = Port();
        // The serial number is written and then read back with a separate command.
        await Ok(new SetBTboardSN(port) { SerialNumber = 40123 });
        var sn = new GetBTboardSN(port);
        await Ok(sn);
        Assert.Equal(40123u, sn.SerialNumber);
        await Ok(new ResetCOMBoard(port));

        var stdDev = new SAVED_STD_DEV();
        await Ok(new ReadEEPROM(port) { Variable = stdDev });
        var samples = new NSAMP_ZERO();
        await Ok(new ReadRAM(port) { Variable = samples });
        // Both values were set by Port's options.
        Assert.Equal((1f, (ushort)30), (stdDev.Value, samples.Value));

        // The factory config is saved, the EEPROM value is overwritten with 2f, and the config is
        // restored; the read then expects the saved 1f again.
        await Ok(new Operation(port) { OperationCode = BoardOperation.SaveFactoryConfig });
        await Ok(new WriteEEPROM(port) { Variable = new SAVED_STD_DEV(2f) });
        await Ok(new Operation(port) { OperationCode = BoardOperation.RestoreFactoryConfig });
        await Ok(new ReadEEPROM(port) { Variable = stdDev });
        Assert.Equal(1f, stdDev.Value);
    }

    [Fact]
    public async Task FactorySleepPowerInterruptJumperAndCertificationCommandsAreAnswered()
    {
        commPortHandler port = Port();
        await Ok(new GoToSleepMode(port) { Status = GoToSleepMode.status.Enabled });
        await Ok(new GoToSleepMode(port) { Status = GoToSleepMode.status.Disabled });
        // Each running key builds its own command variants; both keys expect the same answers.
        foreach (Parameters.RunningKeys key in new[] { Parameters.RunningKeys.MC7000, Parameters.RunningKeys.MC406 })   // DeviceParameters.RunningKey
        {
            await Ok(new ResetPowerInterruptInfo(port, key));
            var jumper = new CheckEepromJumper(port, key);
            var certification = new CheckCertificationMode(port, key);
            await Ok(jumper);
            await Ok(certification);
            // Both start false/Standard: true and Mid come only from decoding the answers (EEsecureJumper = Status).
            Assert.Equal((true, CheckCertificationMode.Certifications.Mid), (jumper.Status, certification.Certification));
        }
    }

    /// <summary>
    /// Snapshots the result object, starts the transfer, then polls every 20 ms up to 500 times
    /// (about 10 s) until the result differs from the snapshot by == and is no longer running. The
    /// final result must be success.
    /// </summary>
    static async Task Modbus(Func<Protocol.ModbusCommandResult> result, Action send)
    {
        Protocol.ModbusCommandResult before = result();
        send();
        for (int i = 0; i < 500 && (result() == before || result().Result == Protocol.ModbusTransferResult.running); i++) await Task.Delay(20);
        Assert.Equal(Protocol.ModbusTransferResult.success, result().Result);
    }

    [Fact]
    public async Task Mc608FactoryDataIsWrittenAndReadBack()
    {
        // Sets the singleton's fields directly, so they also stay set for later tests.
        MC608 mc = MC608.Instance;                                                               // as the MC608 tab's fields set it
        (mc.ConverterModel.Value, mc.ConverterID.Value, mc.ConverterSN.Value) = ("MC608B", "C0001234", 4711);
        // Copies the fields into mc.Registers before they are written.
        mc.UpdateRegisters();
        commPortHandler port = Port();
        // The Modbus path needs the port opened explicitly; it is closed after the read.
        Assert.True(port.open());
        Commands mb = Commands.Instance;                                                         // ConnectionManager's Converter (and Recovery) chain
        // Queues a write of 10 registers, from Convertitore up to Serial_convert.
        // WriteRegistersSend starts it inside Modbus.
        mb.WriteRegisters(port, mc.Registers, 1, Registri_CMD3_16.Convertitore, Registri_CMD3_16.Serial_convert, 10, Commands.SendMode.Normal);
        await Modbus(() => mb.WriteRegisters_CommandResult, mb.WriteRegistersSend);

        // Clearing first means the fields checked below can only come from the device's answer.
        Array.Clear(mc.Registers);                                                               // the connection's read of the factory block
        // Reads the block from COIL_ON_1_WAIT to GSM_Enable, which must include the three written
        // fields for the check to pass.
        mb.ReadRegisters(port, mc.Registers, 1, Registri_CMD3_16.COIL_ON_1_WAIT, Registri_CMD3_16.GSM_Enable, 3, Commands.SendMode.Normal);
        await Modbus(() => mb.ReadRegisters_CommandResult, mb.ReadRegistersSend);
        port.close();
        // Turns the read registers back into the singleton's fields.
        mc.UpdateMC608Params(true, true);
        Assert.Equal(("MC608B", "C0001234", 4711), (mc.ConverterModel.Value, mc.ConverterID.Value, mc.ConverterSN.Value));
    }

    [Fact]
    public void MenuFileSavedByTheEditorNamesTheImportedParameters()
    {
        // Loads the parameter list that ships in the settings folder.
        var parameters = Parameters.Instance.LoadXmlFile(Path.Combine(AppContext.BaseDirectory, "settings", "MC406.xml"));
        var menu = new ParametersMenu();
        menu.Sensor.AddRange(parameters.Take(2).Select(p => p.Name));
        string file = Temp(Path.GetTempFileName());
        using (var writer = new StreamWriter(file))
            new XmlSerializer(typeof(ParametersMenu)).Serialize(writer, menu);

        using var reader = new StreamReader(file);
        var read = (ParametersMenu)new XmlSerializer(typeof(ParametersMenu)).Deserialize(reader);
        Assert.Equal(menu.Sensor, read.Sensor);
        // Every name read back must be a parameter in the loaded list.
        Assert.All(read.Sensor, n => Assert.Contains(parameters, p => p.Name == n));
        // Nothing was added to Advanced, and it must come back as an empty list, not null.
        Assert.Empty(read.Advanced);
    }
}
