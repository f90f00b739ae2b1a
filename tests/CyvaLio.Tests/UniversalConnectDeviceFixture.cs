/*
 * Starts the device process on one end of a socat pseudo-terminal pair and gives the tests the
 * other end as AppPort. The constructor makes the temporary link directory, creates the first
 * pair, launches the device with options that seed everything the tests assert, and waits for it
 * to print "ready". NewPair can be called later for extra pairs with nothing on the device end.
 * Every process and held port is recorded, so Dispose can close the ports, kill the processes and
 * remove the directory. Through DeviceCollection, one instance is shared by all test classes in
 * the "Device" collection.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Reflection;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// A socat pseudo-terminal pair with the device stand-in on its device end; tests use AppPort.
/// </summary>
public sealed class DeviceFixture : IDisposable
{
    /// <summary>
    /// Tests parse this value to find the timestamps of data-log rows, so it must match the
    /// --log-start option.
    /// </summary>
    public const string Start = "2024-03-01T08:00";
    /// <summary>
    /// These values are passed to the device and compared element by element with what
    /// GetLast10SpeedMeas reads.
    /// </summary>
    public static readonly float[] Speeds = { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1.0f };

    readonly List<Process> processes = new();
    readonly List<SerialPort> holders = new();
    /// <summary>
    /// A random eight-hex-digit folder under the temp path keeps the link names of parallel runs
    /// apart.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "uc-" + Guid.NewGuid().ToString("N")[..8]);
    /// <summary>
    /// The pair counter numbers the link names dev0/app0, dev1/app1 and so on.
    /// </summary>
    int pairs;

    public string AppPort { get; }

    public DeviceFixture()
    {
        Directory.CreateDirectory(dir);
        (string dev, AppPort) = NewPair();
        // The path of the device program comes from the "DeviceStandIn" assembly metadata entry;
        // First throws if that entry is missing.
        string dll = typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DeviceStandIn").Value;
        // The speeds are formatted with the invariant culture so that a comma decimal separator
        // cannot break the comma-joined list. The --ireg, --log-*, --flow and --bt options seed
        // the registers, log rows and scan results that the job tests assert.
        Process standIn = Run("dotnet", $"{dll} {dev} --errors 0x5 --speeds {string.Join(",", Speeds.Select(v => v.ToString(CultureInfo.InvariantCulture)))} --files 4 " +
            "--bt 001122AABBCC,-62,@MC_406_0001 --bt 0A0B0C0D0E0F,-80,#MC_7000_0002 --bt 112233445566,-50,PHONE " +
            $"--ireg 20=1234 --ireg 21=5678 --log-rows 5 --flow 2.5 --log-start {Start} --log-pages 0,1 " +
            "--read-only 56 --ram 0=0000C03F --ram 13=2A00 --ram 12=05000000");
        // Reading the first output line blocks until the device reports it is listening; any other
        // first line stops the fixture with the device's error output.
        if (standIn.StandardOutput.ReadLine() != "ready")
            throw new InvalidOperationException("Device stand-in did not start: " + standIn.StandardError.ReadToEnd());
    }

    /// <summary>
    /// A new linked pair of pseudo-terminals: (device end, program end). Both ends are held open, as
    /// socat stops reading an end for a while when nothing has it open.
    /// </summary>
    public (string dev, string app) NewPair()
    {
        // The pair counter is incremented only after both names are built, so the two ends of a
        // pair share one number.
        string dev = $"{dir}/dev{pairs}", app = $"{dir}/app{pairs++}";
        Run("socat", $"pty,raw,echo=0,link={dev} pty,raw,echo=0,link={app}");
        // socat creates the links asynchronously, so this polls for up to 50 × 100 ms = 5 s for
        // both to appear.
        for (int i = 0; i < 50 && !(File.Exists(dev) && File.Exists(app)); i++) Thread.Sleep(100);
        foreach (string end in new[] { dev, app })
        {
            holders.Add(new SerialPort(end));
            holders[^1].Open();
        }
        return (dev, app);
    }

    Process Run(string file, string args)
    {
        // Standard output is redirected so that the constructor can read the "ready" line from it.
        Process p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true });
        processes.Add(p);
        return p;
    }

    public void Dispose()
    {
        // Ports are closed before the processes are killed, and the directory is removed last,
        // after socat has exited.
        holders.ForEach(h => h.Close());
        foreach (Process p in processes) { p.Kill(); p.WaitForExit(); }
        Directory.Delete(dir, true);
    }
}

/// <summary>
/// ICollectionFixture gives every class in the "Device" collection one shared DeviceFixture, and
/// xUnit runs the tests of a collection one after another, so they never talk to the device at the
/// same time.
/// </summary>
[CollectionDefinition("Device")]
public class DeviceCollection : ICollectionFixture<DeviceFixture>
{
}
