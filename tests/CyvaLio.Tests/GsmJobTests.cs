/*
 * Runs the GSM page's commands over DeviceFixture serial pairs. Each test starts its own
 * DeviceStandIn process through Board, with options that set its modem, IP, networks or test
 * values. Board passes --op-seconds 0.2 ahead of each test's options and records every process so
 * Dispose can kill them all. Run waits up to 20 seconds for Completed and requires no error and a
 * success outcome. Raw reads any GSM variable by ID as plain bytes, which lets tests check
 * board-side encodings and feed records to the GsmModemInfo, GsmNetwork and GsmEvents decoders.
 * The last two tests run without a board: one decodes short records, the other converts a .bin log
 * to CSV.
 */
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using CyvaLio.Tools;
using UniversalConnect;
using UniversalConnect.StdCommands;
using UniversalConnect.StdCommands.constants;
using UniversalConnect.Utility.Endianness;
using Xunit;
using Sched = CyvaLio.CommonResources.DeviceSchedulerStruct;

namespace CyvaLio.Tests;

/// <summary>
/// The GSM page's jobs: the commands UserControlGSMViewModel and its windows send (same classes and
/// values), over a stand-in of its own per test. The view models hold WPF fields and cannot load on
/// Linux; what they do with each answer, the operator import and the GsmEvents table (SqLiteDataAccess
/// takes its file from CommonResources) are followed by reading.
/// </summary>
[Collection("Device")]
public sealed class GsmJobTests(DeviceFixture device) : IDisposable
{
    readonly List<Process> boards = new();

    /// <summary>A raw view of a GSM variable: the bytes the board holds under its ID.</summary>
    class Raw(uint id) : WritableDataTargetVariable, IGSMvariable
    {
        public uint ID => id;
        /// <summary>
        /// Casts the ID to GSMAddresses, so Raw addresses the same slot as the typed variable with
        /// that ID.
        /// </summary>
        public GSMAddresses Address => (GSMAddresses)id;
    }

    commPortHandler Board(params string[] options)
    {
        (string dev, string app) = device.NewPair();
        string dll = typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DeviceStandIn").Value;
        boards.Add(Process.Start(new ProcessStartInfo("dotnet", [dll, dev, "--op-seconds", "0.2", .. options]) { RedirectStandardOutput = true }));
        Assert.Equal("ready", boards[^1].StandardOutput.ReadLine());
        // Returns a 9600-baud handler on the app end of the new pair.
        return new commPortHandler(app, 9600) { Retry = 1 };
    }

    public void Dispose() => boards.ForEach(b => { b.Kill(); b.WaitForExit(); });

    static async Task<T> Run<T>(T cmd) where T : Command
    {
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        CommandCompletedEventArgs e = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Null(e.Error);
        Assert.Equal(CommandResultOutcomes.CommandSuccess, e.Result.Outcome);
        return cmd;
    }

    /// <summary>
    /// Reads a test-area variable through Raw and returns its bytes; the result is null only if the
    /// command's Variable is not a Raw.
    /// </summary>
    static async Task<byte[]> Test(commPortHandler port, uint id) => (await Run(new ReadGSMTest(port) { Variable = new Raw(id) })).Variable is Raw r ? r.Value.ToArray() : null;

    [Fact]
    public async Task SettingsWrittenReadBackAndSchedulesKeepTheirEncoding()
    {
        commPortHandler port = Board();
        // WriteGSMConfigParams: "name;" + area code + number, "name;address"; the schedule masks as the pickers OR them in.
        ITargetWritable[] settings =
        {
            new Mobile_num_1 { Value = "Anna;+39333123456" }, new Mobile_num_5 { Value = "Bo;+4670111" }, new Mail_address_1 { Value = "Ops;ops@example.com" },
            new Mail_address_5 { Value = "Lab;lab@example.com" }, new Days_of_Week_sms { Value = (byte)(Sched.DayOfWeek.Monday | Sched.DayOfWeek.Friday) },
            new Days_of_Month_sms { Value = (uint)(Sched.DayOfMonth.DayOfMonth_5 | Sched.DayOfMonth.DayOfMonth_31) },
            new Hours_sms { Value = (uint)Sched.HourOfDays.HourOfDay_08 }, new Days_of_Week_email { Value = 0x7F }, new Days_of_Month_email { Value = 0x7FFFFFFF },
            new Hours_email { Value = (uint)(Sched.HourOfDays.HourOfDay_00 | Sched.HourOfDays.HourOfDay_23) }, new Days_of_Week_email_att { Value = (byte)Sched.DayOfWeek.Sunday },
            new Days_of_Month_email_att { Value = 1 }, new Hours_email_att { Value = 1 << 12 }, new Days_of_Week_Data { Value = 0x7F }, new Days_of_Month_Data { Value = 0x7FFFFFFF },
            new Hours_Data { Value = (uint)Sched.HourlyInterval.HourlyIntervalWeb_04h },
            // The settings window's list (GSMSettingsViewModel.SettingNames).
            new Converter_ID { Value = "C0001" }, new Sensor_ID { Value = "S12345" }, new Enable_remote_update { Value = 1 }, new Mail_address_sender { Value = "S12345@mail.example" },
            new SIM_PIN { Value = "1234" }, new SMS_Service_center { Value = "+393359609600" }, new APN { Value = "internet.example" }, new APN_username { Value = "apnuser" },
            new APN_password { Value = "apnpass" }, new En_data_roaming { Value = 1 }, new SMTP_server { Value = "smtp.example.com" }, new SMTP_Port { Value = 587 },
            new SMTP_username { Value = "smtpuser" }, new Smtp_password { Value = "smtppass" }, new FTP_server { Value = "ftp.example.com" }, new FTP_username { Value = "S12345" },
            new FTP_password { Value = "S1234515241383936" }, new FTP_workdir_1 { Value = "/data" }, new FTP_workdir_2 { Value = "/mail" }, new FTP_workdir_3 { Value = "/cmd" },
            new Email_send_by_ftp { Value = 1 },
        };
        // All settings are written first. Each is then read into a new instance of its type, made
        // by Activator, so the compared text must come from the board.
        foreach (ITargetWritable v in settings) await Run(new WriteGSMPar(port) { Variable = v });
        foreach (ITargetWritable v in settings)
            Assert.Equal(v.ValAsString, (await Run(new ReadGSMPar(port) { Variable = (ITargetWritable)Activator.CreateInstance(v.GetType()) })).Variable.ValAsString);

        // On the board: weekdays one byte (bit 0 Sunday), days of month and hours UInt32 LE (bit n-1 day n, bit h hour h).
        async Task<string> Stored(IGSMvariable v) => Convert.ToHexString(((Raw)(await Run(new ReadGSMPar(port) { Variable = new Raw(v.ID) })).Variable).Value.ToArray());
        // Monday|Friday is stored as 0x22: with bit 0 for Sunday, Monday is bit 1 (0x02) and
        // Friday bit 5 (0x20).
        Assert.Equal("22", await Stored(new Days_of_Week_sms()));
        // Day 5 is bit 4 (0x10) and day 31 is bit 30 (0x40000000), so the little-endian bytes are
        // 10 00 00 40.
        Assert.Equal("10000040", await Stored(new Days_of_Month_sms()));
        // Hour 8 is bit 8, which is 0x100, giving the bytes 00 01 00 00.
        Assert.Equal("00010000", await Stored(new Hours_sms()));
        // HourlyIntervalWeb_04h is stored as the UInt32 0x00111111.
        Assert.Equal("11111100", await Stored(new Hours_Data()));
    }

    [Fact]
    public async Task ModemConnectsGivesInfoIpAndNetworksThenDisconnects()
    {
        // --modem takes comma-separated fields and each --network is a comma list. The assertions
        // below show a leading 2 read as Current and 1 as Available, and a trailing 7 shown as
        // "4G" and 2 as "3G".
        commPortHandler port = Board("--modem", "EG91-E,861234567890123,Revision: EG91EFBR06A07M4G 01.002 01.002 A,222015555555555,89390100001234567890",
            "--gsm-ip", "10.64.1.7", "--network", "2,I TIM,TIM,22201,7", "--network", "1,vodafone IT,voda IT,22210,2");
        // Busy reads 0 before connecting, 1 after GSMConnect and 0 again after GSMDisconnect.
        async Task<byte> Busy() => (await Run(new GetGSMStatus(port))).Status.Busy;
        async Task<string> Ip()
        {
            byte[] ip = await Test(port, new IP_Address().ID);   // ReadGSMIpAddress_Completed: four UInt32 LE
            // Each of the four UInt32 values at offsets 0, 4, 8 and 12 becomes one octet; for
            // example, bytes 0A 00 00 00 give 10.
            return string.Join(".", Enumerable.Range(0, 4).Select(i => LEconverter.LEArrayToUInt32(ip, i * 4)));
        }

        Assert.Equal(0, await Busy());
        await Run(new Operation(port) { OperationCode = BoardOperation.GSMConnect });
        Assert.Equal(1, await Busy());

        // Decodes the raw Modem_Info bytes into the part number, serial, IMSI, CCID and firmware
        // text.
        ModemInfo modem = GsmModemInfo.Decode(await Test(port, new Modem_Info().ID));
        Assert.Equal(("EG91-E", "861234567890123", "222015555555555", "89390100001234567890"), (modem.ModemPN, modem.ModemSN, modem.IMSI, modem.CCID));
        Assert.Equal(new[] { "EG91EFBR06A07M4G", "01.002", "01.002", "A" }, modem.ModemFW.Split(' ')[1..]);   // ReadGSMModemInfo_Completed: fields 1..4
        Assert.Equal("10.64.1.7", await Ip());

        // Parses the raw list in its stored order, with the current network first here.
        List<NetworkInfo> networks = GsmNetwork.Parse(await Test(port, new Networks_List().ID));
        Assert.Equal(new[] { ("I TIM", "TIM", "22201", NetworkTypes.Current, "4G"), ("vodafone IT", "voda IT", "22210", NetworkTypes.Available, "3G") },
            networks.Select(n => (n.LongName, n.ShortName, n.MccMnc, n.Type, n.NetworkTec)));

        await Run(new Operation(port) { OperationCode = BoardOperation.GSMDisconnect });
        Assert.Equal(0, await Busy());
        // After disconnecting, all four values read zero.
        Assert.Equal("0.0.0.0", await Ip());   // ReadGSMIpAddress_Completed flags it "Err"
    }

    [Fact]
    public async Task EventDownloadedThenLogFormattedAndEepromReset()
    {
        var ev = new GsmEventsLine { Id = 7, Timestamp = new DateTime(2025, 3, 4, 5, 6, 7), VBatt = 3.55f, Source = GsmEventsSources.EL_FTP_SEND, Message = "FTP Send OK" };
        // ToList serializes the event, and its hex is given to --gsm-test under Last_Event's ID so
        // the board returns exactly those bytes.
        commPortHandler port = Board("--gsm-test", $"{new Last_Event().ID}={Convert.ToHexString(ev.ToList().ToArray())}");

        // ReadGSMLastEventRow_Completed: decoded, stored when its Id is defined and above 0.
        GsmEventsLine read = GsmEvents.Decode(await Test(port, new Last_Event().ID));
        // Each decoded field equals the one that was encoded.
        Assert.Equal((ev.Id, ev.Timestamp, ev.VBatt, ev.Source, ev.Message), (read.Id, read.Timestamp, read.VBatt, read.Source, read.Message));

        // GSM_FormatLog, GSM_EepromReset: their key in RESET_EEprom, written with WriteGSMTest, which must complete.
        foreach (ushort key in new ushort[] { 0x6981, 0x6971 })
            await Run(new WriteGSMTest(port) { Variable = new RESET_EEprom { Value = key } });
    }

    [Fact]
    public void ShortRecordsGiveNothingToStore()
    {
        // 47 zero bytes yield no networks.
        Assert.Empty(GsmNetwork.Parse(new byte[47]));          // NetworksSearch: "0 networks found"
        // 31 zero bytes decode to Id 0, which is never stored.
        Assert.Equal(0, GsmEvents.Decode(new byte[31]).Id);    // ReadGSMLastEventRow_Completed stores Id > 0 only
    }

    [Fact]
    public async Task BinLogFileBecomesCsv()
    {
        // The converter and sensor IDs are read from the file name, and the Guid keeps separate
        // runs apart.
        string bin = Path.Combine(Path.GetTempPath(), $"C0001_S12345_{Guid.NewGuid():N}.bin");
        // Each row is 36 bytes: a 12-byte header whose third byte is the hour, then the flow
        // float, flow times 10, eight zero bytes, 20.5f and four zero bytes.
        byte[] Row(int hour, float flow) => [7, 0, (byte)hour, 0, 4, 3, 0xE9, 0x07, 1, 0, 0, 0, .. BitConverter.GetBytes(flow), .. BitConverter.GetBytes(flow * 10),
            .. new byte[8], .. BitConverter.GetBytes(20.5f), .. new byte[4]];
        // Two rows followed by one 0xFF byte, which is not counted as a row (LogsNumber is 2).
        File.WriteAllBytes(bin, [.. Row(5, 1.5f), .. Row(6, 2.5f), 0xFF]);
        try
        {
            var vm = new BinDecoderViewModel();
            vm.Import(bin);
            Assert.Equal(("C0001", "S12345", 2), (vm.ConverterId, vm.SensorId, vm.LogsNumber));
            // From and To are the first and last row times, which differ only in the hour byte (5
            // and 6).
            Assert.Equal((new DateTime(2025, 3, 4, 5, 0, 7), new DateTime(2025, 3, 4, 6, 0, 7)),
                (DateTime.Parse(vm.From, CultureInfo.InvariantCulture), DateTime.Parse(vm.To, CultureInfo.InvariantCulture)));
            // Writes a .csv with the same name next to the .bin.
            await vm.Convert();
            string[] csv = File.ReadAllLines(Path.ChangeExtension(bin, ".csv"));
            // The ID line and one more line come first, then one line per row, so csv[3] is the
            // hour-6 row.
            Assert.Equal(4, csv.Length);
            Assert.Equal("Converter ID;C0001;Sensor ID;S12345", csv[0]);
            // The second row's fields are its time, type, 0, flow 2.5, 25 (2.5 times 10), 0, 0,
            // 20.5 and 0.
            Assert.Equal("03/04/2025 06:00:07;FlowAndPressure;0;2.5;25;0;0;20.5;0", csv[3]);
            Assert.Equal(100, vm.Progress);
        }
        finally
        {
            // Runs even when an assertion fails, so neither file is left in the temp folder.
            File.Delete(bin);
            File.Delete(Path.ChangeExtension(bin, ".csv"));
        }
    }
}
