using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;
using CyvaLio.Modbus;
using CyvaLio.Modbus.Map;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;
using UniversalConnect.StdCommands;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// The configuration and tools jobs as their view models send them: the shipped MC406 parameter file
/// loaded as the connection loads it, then the same commands over a converter stand-in of their own.
/// The view models, FileCfgManager and UploadFile hold WPF fields and cannot load on Linux; what they
/// do around these commands is followed by reading.
/// </summary>
[Collection("Device")]
public sealed class ConfigJobTests(DeviceFixture device) : IDisposable
{
    Process converter;
    string conf;
    static Parameters P => Parameters.Instance;

    /// <summary>A port to this test's converter: PULSE_VOL 1000, UT_PULSE litre, CONV_ID, SEE_DIAMETER 150 (write-protected), SEE_EPIPE 1.</summary>
    commPortHandler Port()
    {
        if (converter == null)
        {
            (string dev, conf) = device.NewPair();
            string dll = typeof(DeviceFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DeviceStandIn").Value;
            converter = Process.Start(new ProcessStartInfo("dotnet", $"{dll} {dev} --var 41=E803 --var 42=02 --var 48=4D4334303630303031 " +
                "--var 109=9600 --var 123=01 --read-only 109 --op-seconds 0.2") { RedirectStandardOutput = true });
            Assert.Equal("ready", converter.StandardOutput.ReadLine());
        }
        return new commPortHandler(conf, 9600) { Retry = 1 };
    }

    public void Dispose()
    {
        converter?.Kill();
        converter?.WaitForExit();
    }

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

    static string Shipped(string file) => Path.Combine(AppContext.BaseDirectory, "settings", file);

    /// <summary>The model file as ConnectionManager.Identify loads it, every parameter read from the converter.</summary>
    async Task<List<ParameterView>> Connect()
    {
        List<ParameterView> list = P.LoadXmlFile(Shipped("MC406.xml")).ToList();
        foreach (ParameterView p in list)
            await Ok(new ReadEEPROM(Port()) { Variable = p.Info });
        return list;
    }

    async Task<T> Read<T>(string name) where T : ITargetVariable
    {
        var copy = (T)P.GetVarEdit(name);
        await Ok(new ReadEEPROM(Port()) { Variable = copy });
        return copy;
    }

    static async Task Modbus(Func<Protocol.ModbusCommandResult> result, Action send)
    {
        Protocol.ModbusCommandResult before = result();
        send();
        for (int i = 0; i < 500; i++, await Task.Delay(20))
            if (result() is { } r && r != before && r.Result != Protocol.ModbusTransferResult.running)
            {
                Assert.Equal(Protocol.ModbusTransferResult.success, r.Result);
                return;
            }
        throw new TimeoutException();
    }

    [Fact]
    public async Task ConfigurationPageReadsAllParametersAndWritesOne()
    {
        List<ParameterView> list = await Connect();

        // The page's groups (the shipped menu file) show every parameter of the model once.
        using (var menuFile = File.OpenRead(Shipped("MenuCfg_MC406.xml")))
        {
            var menu = (ParametersMenu)new XmlSerializer(typeof(ParametersMenu)).Deserialize(menuFile);
            var shown = typeof(ParametersMenu).GetProperties().SelectMany(g => (List<string>)g.GetValue(menu));
            Assert.Equal(list.Select(p => p.Name).Order(), shown.Order());
        }
        Assert.Equal(("MC4060001", (ushort)150, "detect enabled (4th electrode)"),
            (P.GetStringParameter("CONV_ID").Value, P.GetUint16Parameter("DIAMETER").Value, P.GetEnumParameter("EPIPE").ValAsString));

        // A cell edit sets the live variable, which the write sends (DataGrid_SourceUpdated).
        WritableUInt16TargetVariable volume = P.GetUint16Parameter("PULSE_VOL");
        volume.Value = 250;
        await Ok(new WriteEEPROM(Port()) { Variable = volume });
        Assert.Equal((ushort)250, (await Read<WritableUInt16TargetVariable>("EE_PULSE_VOL")).Value);
    }

    [Fact]
    public async Task WritesOutsideOptionsOrOfProtectedParametersAreRefused()
    {
        await Connect();

        // The grid's binding refuses a value that is not an option: the source keeps its value, nothing is sent.
        WritableEnumTargetVariable unit = P.GetEnumParameter("UT_PULSE");
        byte before = unit.Value;
        Assert.Throws<ArgumentOutOfRangeException>(() => unit.Value = 9);
        Assert.Equal(before, unit.Value);

        // Outside Factory mode the page sends a SEE_ write; the converter without its jumper refuses it.
        WritableUInt16TargetVariable diameter = P.GetUint16Parameter("DIAMETER");
        diameter.Value = 200;
        CommandResult r = await Run(new WriteEEPROM(Port()) { Variable = diameter });
        Assert.Equal((CommandResultOutcomes.CommandFailed, "Command refused by target: Read-only variable"), (r.Outcome, r.Message));
        Assert.Equal((ushort)150, (await Read<WritableUInt16TargetVariable>("SEE_DIAMETER")).Value);
    }

    [Fact]
    public async Task UserAndFactoryConfigurationsAreSavedAndLoadedBack()
    {
        await Connect();
        WritableUInt16TargetVariable volume = P.GetUint16Parameter("PULSE_VOL");
        async Task Set(ushort v) { volume.Value = v; await Ok(new WriteEEPROM(Port()) { Variable = volume }); }
        async Task Op(BoardOperation op) => await Ok(new Operation(Port()) { OperationCode = op });

        await Set(111);
        await Op(BoardOperation.SaveUserConfig);
        await Set(222);
        await Op(BoardOperation.SaveFactoryConfig);
        await Set(333);
        await Op(BoardOperation.LoadUserConfig);
        Assert.Equal((ushort)111, (await Read<WritableUInt16TargetVariable>("EE_PULSE_VOL")).Value);
        await Op(BoardOperation.RestoreFactoryConfig);
        Assert.Equal((ushort)222, (await Read<WritableUInt16TargetVariable>("EE_PULSE_VOL")).Value);
        // Loading ends with a target reset (OperationDialogParams_PropertyChanged).
        await Ok(new TargetReset(Port()));
    }

    [Fact]
    public async Task MC608ParametersAreUploadedAndRefreshed()
    {
        commPortHandler port = Port();
        Assert.True(port.open());
        MC608 mc = MC608.Instance;
        Commands mb = Commands.Instance;
        async Task Write(ModbusRegister first, ModbusRegister last)
        {
            mb.WriteRegisters(port, mc.Registers, 1, first, last, 3, Commands.SendMode.Normal);
            await Modbus(() => mb.WriteRegisters_CommandResult, mb.WriteRegistersSend);
        }

        mc.UpdateMC608Params(false, true);
        (mc.FilterDamping.Value, mc.FlowrateFullScale.Value, mc.AlarmsMinFlow.Value) = (7, 12.5f, 255);
        // Upload: the values into the table, then the settings blocks (ConnectionManager.UpdateRegisters, UpdateRegisters2).
        mc.UpdateRegisters();
        await Write(Registri_CMD3_16.RS485_BaudRate, Registri_CMD3_16.Tubo_Vuoto);
        await Write(Registri_CMD3_16.FullScale_m3, Registri_CMD3_16.LOW_FLOW_ALARM);

        // Refresh: the table read again, the values taken from it.
        Array.Clear(mc.Registers);
        mb.ReadRegisters(port, mc.Registers, 1, Registri_CMD3_16.Release_ModBus, Registri_CMD3_16.ResetTotN, 3, Commands.SendMode.Normal);
        await Modbus(() => mb.ReadRegisters_CommandResult, mb.ReadRegistersSend);
        mc.UpdateMC608Params(true, true);
        Assert.Equal(((ushort)7, 12.5f, false), (mc.FilterDamping.Value, mc.FlowrateFullScale.Value, mc.AlarmsMinFlowEnabled));
        port.close();
    }

    [Fact]
    public async Task RestoreWritesFreshCopiesOfTheModelParameters()
    {
        await Connect();
        WritableEnumTargetVariable live = P.GetEnumParameter("UT_PULSE");

        // A backup value goes into a copy (FileCfgManager.AddParToList); the shown value changes only when read.
        var copy = (WritableEnumTargetVariable)P.GetVarEdit("EE_UT_PULSE");
        Assert.NotSame(live, copy);
        Assert.Equal(live.Options, copy.Options);
        copy.Value = (byte)(live.Value == 3 ? 4 : 3);
        await Ok(new WriteEEPROM(Port()) { Variable = copy });
        Assert.NotEqual(copy.Value, live.Value);
        await Ok(new ReadEEPROM(Port()) { Variable = live });
        Assert.Equal(copy.Value, live.Value);

        // Lookups: EE_ before SEE_, a parameter of another type or not in the model is none.
        Assert.Equal(("SEE_DIAMETER", null, "SEE_KA", null), (P.GetUint16Parameter("DIAMETER").Name, P.GetByteParameter("DIAMETER"), P.GetFloatParameter("KA").Name, P.GetVarEdit("EE_KA")));
    }

    [Fact]
    public async Task AdvancedToolsSuspendAutosetAndMagic()
    {
        await Connect();
        await Ok(new EnterSuspendMode(Port()));

        // Autoset test: the pulse unit (1/2) and volume (100/200) flipped and written in turn.
        WritableEnumTargetVariable unit = P.GetEnumParameter("UT_PULSE");
        WritableUInt16TargetVariable volume = P.GetUint16Parameter("PULSE_VOL");
        for (int i = 0; i < 2; i++)
        {
            unit.Value = (byte)(unit.Value == 1 ? 2 : 1);
            await Ok(new WriteEEPROM(Port()) { Variable = unit });
            volume.Value = (ushort)(volume.Value == 100 ? 200 : 100);
            await Ok(new WriteEEPROM(Port()) { Variable = volume });
        }
        Assert.Equal(((byte)2, (ushort)200), ((await Read<WritableEnumTargetVariable>("EE_UT_PULSE")).Value, (await Read<WritableUInt16TargetVariable>("EE_PULSE_VOL")).Value));

        // Magic: the factory reset brings back the values the converter started with.
        await Ok(new Operation(Port()) { OperationCode = BoardOperation.FactoryReset });
        Assert.Equal((ushort)1000, (await Read<WritableUInt16TargetVariable>("EE_PULSE_VOL")).Value);
    }

    [Fact]
    public async Task DeviceNameAndModelAreWritten()
    {
        await Connect();
        // ChangeDeviceNameWindow: the Bluetooth name (UIElements.BTDeviceName), then a target reset.
        WritableStringTargetVariable name = P.GetStringParameter("OTHER_FEAT");
        name.Value = "MC_406_RENAMED";
        await Ok(new WriteEEPROM(Port()) { Variable = name });
        await Ok(new TargetReset(Port()));
        // ChangeDeviceModel: the model name (UIElements.DeviceName).
        WritableStringTargetVariable model = P.GetStringParameter("DEV_NAME");
        model.Value = "MC406B";
        await Ok(new WriteEEPROM(Port()) { Variable = model });

        Assert.Equal(("MC_406_RENAMED", "MC406B"), ((await Read<WritableStringTargetVariable>("EE_OTHER_FEAT")).Value, (await Read<WritableStringTargetVariable>("EE_DEV_NAME")).Value));
    }

    // Parameter files: a file's value goes into a fresh copy (FileCfgManager.AddParToList), whose enum converter
    // tries each option and then puts the copy's own value back: that value must be one its options accept.
    [Fact]
    public async Task FileValueCopiesHoldTheLiveValue()
    {
        await Connect();
        var copy = (WritableEnumTargetVariable)P.GetVarEdit("EE_UT_PULSE");
        Assert.Equal(P.GetEnumParameter("UT_PULSE").Value, copy.Value);
    }
}
