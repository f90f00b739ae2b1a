using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using CyvaLio.Tools;
using UniversalConnect;
using UniversalConnect.StdCommands;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// The data log and events downloads as the program sends them, over a stand-in converter holding 20
/// log rows (pages 0-2) and 21 events. The view models, pages and database layer reach their paths and
/// table names through CommonResources (WPF fields, not loadable on Linux); what they do with the rows
/// is followed by reading.
/// </summary>
[Collection("Device")]
public sealed class DataJobTests(DeviceFixture device) : IDisposable
{
    const string Start = "2024-05-10T22:30";
    Process converter;
    string port;

    commPortHandler Converter()
    {
        if (converter == null)
        {
            (string dev, port) = device.NewPair();
            string dll = typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DeviceStandIn").Value;
            converter = Process.Start(new ProcessStartInfo("dotnet", $"{dll} {dev} --log-rows 20 --log-pages 0,2 --events 21 --flow 1.5 --log-battery 34 --log-temp 21 " +
                $"--log-start {Start} --errors 0x2 --ram 10=02 --ram 11=07") { RedirectStandardOutput = true });
            Assert.Equal("ready", converter.StandardOutput.ReadLine());
        }
        return new commPortHandler(port, 9600) { Retry = 1 };
    }

    public void Dispose()
    {
        converter?.Kill();
        converter?.WaitForExit();
    }

    static async Task<T> Run<T>(T cmd) where T : Command
    {
        var done = new TaskCompletionSource<CommandCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        cmd.Completed += (s, e) => done.TrySetResult(e);
        cmd.send();
        CommandCompletedEventArgs e = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Null(e.Error);
        Assert.Equal(CommandResultOutcomes.CommandSuccess, ((CommandResult)e.Result).Outcome);
        return cmd;
    }

    /// <summary>EVENTS_COUNT and LOG_LAST_ROW as the connection reads them (RAM bundle 0x10001).</summary>
    async Task<(uint events, uint rows)> Counts()
    {
        var bundle = new ReadVarBundle { BundleId = 0x10001 };
        var (events, rows) = (new EVENTS_COUNT(), new LOG_LAST_ROW());
        foreach (ITargetVariable v in new ITargetVariable[] { events, rows }) bundle.BundleSet.Add(v.Name, v);
        bundle.setPortHandler(Converter());
        await Run(bundle);
        return (events.Value, rows.Value);
    }

    static void AssertRow(DataLogLine l, uint n)
    {
        Assert.Equal(n, l.RowNumber);
        Assert.Equal(DateTime.Parse(Start).AddHours(n), l.Timestamp);
        Assert.Equal((1.5f, 1.5f * n, 3.4f, 21, DataLogLine.DataLogError.MagVoltageError), (l.Flow, l.TotalPositive, l.BatteryVoltage, l.PCBtemperature, l.Errors));
    }

    [Fact]
    public async Task ManualDownloadDecodesTheStreamedPages()
    {
        // DataLogManualDownloadViewModel: page range, GetLogFastStart (raw), 256-byte pages, ExtractPageDataRaw.
        var pages = await Run(new GetLogPagesInfo(Converter()));
        (ushort first, ushort last) = (pages.LogPages_Info.PagesValues.FirstPage, pages.LogPages_Info.PagesValues.LastPage);
        commPortHandler link = Converter();
        await Run(new GetLogFastStart(link) { PageStart = first, PageStop = last, DataFormat = 1 });
        Assert.True(link.open());
        var vm = (DataLogManualDownloadViewModel)RuntimeHelpers.GetUninitializedObject(typeof(DataLogManualDownloadViewModel));
        List<DataLogLine> rows = new();
        for (ushort page = first; page <= last; page++)
            rows.AddRange(vm.ExtractPageDataRaw(link.receiveData(256).ToArray(), page));
        link.close();

        // Rows 20-23 of page 2 are erased (FF): no valid time, so they are dropped.
        Assert.Equal(20, rows.Count);
        for (int n = 0; n < 20; n++) AssertRow(rows[n], (uint)n);
        Assert.Empty(vm.ExtractPageDataRaw(new byte[256], 0));

        // The batch marker (minute 60) stands for the hour's last minute; the next line keeps its own time.
        byte[] batch = new byte[256];
        (batch[0], batch[1]) = (0xDE, 0xBC);
        BitConverter.GetBytes(10u | 60u << 5 | 5u << 11 | 3u << 16 | 24u << 20).CopyTo(batch, 2);
        BitConverter.GetBytes(11u | 5u << 11 | 3u << 16 | 24u << 20).CopyTo(batch, 32);
        Assert.Equal([new DateTime(2024, 3, 5, 10, 59, 0), new DateTime(2024, 3, 5, 11, 0, 0)], vm.ExtractPageDataRaw(batch, 3).Select(l => l.Timestamp));
    }

    [Fact]
    public async Task SyncReadsTheNewestRowsThenTheOlderOnes()
    {
        // UserControlDataLogViewModel.SyncDataLogRun with an empty database, 16 rows a block:
        // rows last-16..last-1, then down to row 0; a block past the last row gets what there is.
        uint last = (await Counts()).rows;
        Assert.Equal(20u, last);
        var newest = await Run(new GetDataLogLines(Converter()) { FirstRow = last - 16, RowsNumber = 16 });
        var older = await Run(new GetDataLogLines(Converter()) { FirstRow = 0, RowsNumber = 4 });
        List<DataLogLine> rows = [.. older.Lines, .. newest.Lines];
        Assert.Equal(20, rows.Count);
        for (int n = 0; n < 20; n++) AssertRow(rows[n], (uint)n);
        Assert.Equal(2, (await Run(new GetDataLogLines(Converter()) { FirstRow = 18, RowsNumber = 16 })).Lines.Count);
    }

    [Fact]
    public async Task EventsPastTheStoredOnesAreDownloaded()
    {
        // UserControlEventsViewModel.DownloadEvents: from CurrentEventLogNumber (5 stored) to EVENTS_COUNT,
        // RowToSync (16) events a request, the next one after the last index received.
        uint count = (await Counts()).events, next = 5;
        Assert.Equal(21u, count);
        List<EventLogLine> events = new();
        while (next < count)
        {
            var cmd = await Run(new GetEventLogLines(Converter()) { FirstRow = next, RowsNumber = (ushort)Math.Min(16, count - next) });
            events.AddRange(cmd.Lines);
            next = cmd.Lines[^1].Index + 1;
        }
        Assert.Equal(Enumerable.Range(5, 16).Select(i => (uint)i), events.Select(e => e.Index));
        EventLogLine e = events[8];
        Assert.Equal((DateTime.Parse(Start).AddHours(13), EventLogLine.EventsType.SummerTimeChange, EventLogLine.StatusType.LogActive),
            (e.Timestamp, e.EventType, e.Status));
        Assert.Equal((EventLogLine.ActiveErrors.MagVoltageError, "02.07", "EV13", "13"), (e.Errors, e.FwRelease, e.NewValName, e.NewValContent));
    }
}
