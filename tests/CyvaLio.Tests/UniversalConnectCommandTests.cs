/*
 * Drives device commands end to end over the pseudo-terminal that the shared fixture links to the
 * device process, with one test per command family: EEPROM, GSM and RAM variables, the clock,
 * firmware transfer, field-verificator settings and the fast data-log download. Each test builds a
 * command on a fresh port handler from Port(), waits for its Completed event through Run, and then
 * checks what the command left on its own properties. Those values are checked against what the
 * test wrote first or against what the fixture seeded into the device.
 */
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// The device commands the program and the field verificator use, one family each, against the stand-in.
/// </summary>
[Collection("Device")]
public class UniversalConnectCommandTests(DeviceFixture device)
{
    /// <summary>
    /// Turns the event-based command into an awaitable result, failing the test if no completion
    /// arrives within 20 seconds or if the completion carries an error.
    /// </summary>
    static async Task<CommandResult> Run(Command cmd)
    {
        // RunContinuationsAsynchronously keeps the awaiting test from resuming inside the
        // Completed handler, so the command finishes raising its event before the test continues.
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The handler is attached before send(), so a command that completes at once is still
        // caught.
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        CommandCompletedEventArgs e = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Null(e.Error);
        return e.Result;
    }

    /// <summary>
    /// Only the outcome is checked here; tests that need the message use Run directly.
    /// </summary>
    static async Task Ok(Command cmd) => Assert.Equal(CommandResultOutcomes.CommandSuccess, (await Run(cmd)).Outcome);

    /// <summary>
    /// Each call gives a new handler on the same program-end path, so no test shares a handler's
    /// state with another.
    /// </summary>
    commPortHandler Port() => new commPortHandler(device.AppPort, 9600) { Retry = 1 };

    [Fact]
    public async Task EepromVariableWrittenReadsBack()
    {
        await Ok(new WriteEEPROM(Port()) { Variable = new DIAMETER(250) });
        var read = new ReadEEPROM(Port()) { Variable = new DIAMETER() };
        await Ok(read);
        // The read command fills the DIAMETER instance it was given, so the value is read back
        // through that same object.
        Assert.Equal((ushort)250, ((DIAMETER)read.Variable).Value);
    }

    [Fact]
    public async Task RefusedWriteCompletesAsFailed()
    {
        // The expected message shows that a refusal from the target completes normally as
        // CommandFailed rather than arriving as an error on the event.
        CommandResult r = await Run(new WriteEEPROM(Port()) { Variable = new PASSWORD(1234) });
        Assert.Equal((CommandResultOutcomes.CommandFailed, "Command refused by target: Read-only variable"), (r.Outcome, r.Message));
    }

    [Fact]
    public async Task GsmParameterWrittenReadsBack()
    {
        await Ok(new WriteGSMPar(Port()) { Variable = new Mobile_num_1 { Value = "+39123456" } });
        var read = new ReadGSMPar(Port()) { Variable = new Mobile_num_1() };
        await Ok(read);
        Assert.Equal("+39123456", read.Variable.ValAsString);
    }

    [Fact]
    public async Task RamBundleReadsItsVariables()
    {
        // Variables are added to BundleSet under their own names, and the bundle fills those same
        // instances, so flow, events and rows are checked directly afterwards.
        var bundle = new ReadVarBundle { BundleId = 0x10001 };
        var (flow, events, rows) = (new FRATE_MS(), new EVENTS_COUNT(), new LOG_LAST_ROW());
        foreach (ITargetVariable v in new ITargetVariable[] { flow, events, rows }) bundle.BundleSet.Add(v.Name, v);
        bundle.setPortHandler(Port());
        await Ok(bundle);
        Assert.Equal((1.5f, (ushort)42, 5u), (flow.Value, events.Value, rows.Value));
    }

    [Fact]
    public async Task DateSetIsDateRead()
    {
        DateTime set = new DateTime(2031, 5, 6, 7, 8, 9);
        await Ok(new SetDateTime(Port()) { DateTimeToSet = set });
        var get = new GetTargetDateTime(Port());
        await Ok(get);
        // The device clock keeps running between the set and the get, so the read time may be up
        // to five seconds later than the set value, but never earlier.
        Assert.InRange(get.Date_Time - set, TimeSpan.Zero, TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task FirmwareImageIsSentAndChecked()
    {
        MemRecord Rec(uint address, params byte[] data) => new MemRecord { address = address, data = data.ToList() };
        // The first info byte is the firmware version; here it is 4, which FW_VER reads back after
        // the update.
        byte[] info = [0x04, 0x01, 1, 2, 25, 3, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0, 0, 0];
        // The image has blocks at 0xD000, 0xD080 (the info block), 0xFE00 and 0x10000, and the
        // last block ends in four 0xFF bytes, laid out as in the hex-file test.
        var fw = new FwImage(new MemImage([Rec(0xD000, new byte[16]), Rec(0xD080, info), Rec(0xFE00, new byte[16]),
            Rec(0x10000, [.. Enumerable.Repeat((byte)0x5A, 12), 0xFF, 0xFF, 0xFF, 0xFF])]));

        await Ok(new FirmwareUpdate(Port()) { fwImage = fw });
        await Ok(new FirmwareDownload(Port()) { Image = fw });

        var version = new ReadRAM(Port()) { Variable = new FW_VER() };
        await Ok(version);
        Assert.Equal((byte)4, ((FW_VER)version.Variable).Value);
    }

    [Fact]
    public async Task FieldVerificatorDacAndSimulationAreSet()
    {
        var dac = new SetFVdacValue(Port()) { DacValue = 40000 };
        await Ok(dac);
        // Both commands are checked to still hold the values they were given after the device
        // answers.
        Assert.Equal(40000u, dac.DacValue);
        var sim = new SetFVSimulationValue(Port()) { SimulationValue = 1200 };
        await Ok(sim);
        Assert.Equal((ushort)1200, sim.SimulationValue);
    }

    [Fact]
    public async Task DataLogLinesAreDownloaded()
    {
        var pages = new GetLogPagesInfo(Port());
        await Ok(pages);
        // Pages 0 to 1 match the fixture's --log-pages 0,1 option.
        Assert.Equal((0, 1), (pages.LogPages_Info.PagesValues.FirstPage, pages.LogPages_Info.PagesValues.LastPage));

        commPortHandler port = Port();
        // The start command only opens the stream, and the page bytes are then read raw from this
        // same handler.
        await Ok(new GetLogFastStart(port) { PageStart = 0, PageStop = 1, DataFormat = 1 });
        Assert.True(port.open());
        List<byte> page = port.receiveData(256);
        // Every page checked here begins with these two bytes, and the log lines follow from
        // offset 2.
        Assert.Equal(new byte[] { 0xDE, 0xBC }, page.GetRange(0, 2));
        List<DataLogLine> lines = new();
        for (int i = 0; i < 5; i++)
        {
            var line = new DataLogLine();
            line.Extract([(byte)i, 0, .. page.GetRange(2 + 30 * i, 30)]);
            lines.Add(line);
        }
        Assert.All(lines, l => Assert.Equal(2.5f, l.Flow));
        // Rows are one hour apart from the fixture's Start, so row 4 is 12:00 and its positive
        // total is 4 × 2.5 = 10.
        Assert.Equal(DateTime.Parse(DeviceFixture.Start).AddHours(4), lines[4].Timestamp);
        Assert.Equal(2.5f * 4, lines[4].TotalPositive);
        // The second page is drained before the stop command, so the stop reply is not read from
        // the middle of the page data.
        port.receiveData(256);

        var stop = new GetLogFastStop(port);
        await Ok(stop);
        Assert.Equal((ushort)1, stop.LastPage);
    }
}
