using System.Collections.Generic;
using System.Text;
using UniversalConnect.CommunicationFrames;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// A fixed-size record of one of the converter's logs (32 bytes, see LogLinesPayload).
/// </summary>
public interface ILogRecord
{
}

/// <summary>
/// Data log row: row number (UInt16), then the 30-byte record of a log page: packed time (hour bits
/// 0-4, minute 5-10, day 11-15, month 16-19, year-2000 20-26, log type 27-31), Flow, TotalPositive,
/// TotalNegative (floats), battery [0.1 V], PCB temperature, pressure (Int16), AuxFloat1, AuxFloat2,
/// battery energy [%], error byte.
/// </summary>
public class DataLogLine : IFrameable, ILogRecord
{
    /// <summary>
    /// The record's error byte. Three name sets of the program read it (the database names, the
    /// CSV names with rowDummy, the old CSV names); each takes bits 0-7 in the order its callers
    /// test them, a set's names past the eighth share bit 7, and 0xFF marks a row with no data.
    /// </summary>
    [Flags]
    public enum DataLogError : byte
    {
        None = 0,
        NotReady = 1 << 0, MagVoltageError = 1 << 1, MagFrequencyError = 1 << 2, NoMagCoil = 1 << 3,
        MagCoilShort = 1 << 4, NoPressureCalib = 1 << 5, RTCerror = 1 << 6, FlowTooHigh = 1 << 7,
        NoZeroFlowCalib = 1 << 7, NoDataError = 0xFF,
        RtcBad = 1 << 0, D = 1 << 1, fRAM = 1 << 2, Reference = 1 << 3, Temperature = 1 << 4, Flow = 1 << 5,
        Spare_pulse_variant = 1 << 6, Low_Flow_Alarm = 1 << 7, High_Temp_Alarm = 1 << 7, Batteries_low = 1 << 7,
        rowDummy = 0xFF,
        ErrFill = 1 << 0, ErrEmpty = 1 << 1, ErrFwdOverLoad = 1 << 2, ErrRevOverLoad = 1 << 3, ErrADC = 1 << 4,
        ErrSDCard = 1 << 5, ErrLowBatt = 1 << 6, ErrBattAlmostEmpty = 1 << 7, ErrChipTemperatureOver = 1 << 7,
        ErrUnknown = 0xFF,
    }

    /// <summary>
    /// Bits 27-31 of the packed time: which measures the record carries besides flow (0-5). The
    /// other names are those the database and the old CSV logs store.
    /// </summary>
    public enum DataLogType
    {
        Flow, Pressure, AuxTemper1, AuxTemper1Press, AuxBothTemp, AuxTemperPulse,
        Unknown, ManualOnline, ManualOffline, Daily, HourlyTrigger, VolumeTrigger,
        Min10, Internal, Error, Hour, Hour6, Hour24,
    }

    public uint RowNumber { get; set; }
    public DateTime Timestamp { get; set; }
    public DataLogType LogType { get; set; }
    public float Flow { get; set; }
    public float TotalPositive { get; set; }
    public float TotalNegative { get; set; }
    public float BatteryVoltage { get; set; }
    public int PCBtemperature { get; set; }
    public float Pressure { get; set; }
    public float AuxFloat1 { get; set; }
    public float AuxFloat2 { get; set; }
    public int BatteryEnergy { get; set; }
    public DataLogError Errors { get; set; }

    public int Size => 32;

    public List<byte> ToList()
    {
        uint time = (uint)Timestamp.Hour | (uint)Timestamp.Minute << 5 | (uint)Timestamp.Day << 11
            | (uint)Timestamp.Month << 16 | (uint)(Timestamp.Year - 2000) << 20 | (uint)LogType << 27;
        List<byte> b = new List<byte>(LEconverter.toLEArray((ushort)RowNumber));
        b.AddRange(LEconverter.toLEArray(time));
        b.AddRange(LEconverter.toLEArray(Flow));
        b.AddRange(LEconverter.toLEArray(TotalPositive));
        b.AddRange(LEconverter.toLEArray(TotalNegative));
        b.Add((byte)Math.Round(BatteryVoltage * 10));
        b.Add((byte)PCBtemperature);
        b.AddRange(LEconverter.toLEArray((short)Pressure));
        b.AddRange(LEconverter.toLEArray(AuxFloat1));
        b.AddRange(LEconverter.toLEArray(AuxFloat2));
        b.Add((byte)BatteryEnergy);
        b.Add((byte)Errors);
        return b;
    }

    public CommandResult Extract(List<byte> buff)
    {
        if (buff.Count < Size)
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "Short log record");
        byte[] b = buff.GetRange(0, Size).ToArray();
        buff.RemoveRange(0, Size);
        RowNumber = LEconverter.LEArrayToUInt16(b, 0);
        uint t = LEconverter.LEArrayToUInt32(b, 2);
        try
        {
            Timestamp = new DateTime((int)(2000 + (t >> 20 & 0x7F)), (int)(t >> 16 & 0xF), (int)(t >> 11 & 0x1F), (int)(t & 0x1F), (int)(t >> 5 & 0x3F), 0);
        }
        catch
        {
            Timestamp = new DateTime();
        }
        LogType = (DataLogType)(t >> 27);
        Flow = LEconverter.LEArrayToSingle(b, 6);
        TotalPositive = LEconverter.LEArrayToSingle(b, 10);
        TotalNegative = LEconverter.LEArrayToSingle(b, 14);
        BatteryVoltage = b[18] / 10f;
        PCBtemperature = b[19];
        Pressure = LEconverter.LEArrayToInt16(b, 20);
        AuxFloat1 = LEconverter.LEArrayToSingle(b, 22);
        AuxFloat2 = LEconverter.LEArrayToSingle(b, 26);
        BatteryEnergy = b[30];
        Errors = (DataLogError)b[31];
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}

/// <summary>
/// Event log row: index (UInt32), time (hour, minute, day, month, year-2000), event type, status,
/// active errors (UInt32), firmware version and revision, then up to 15 ASCII bytes "name=value"
/// of a changed value.
/// </summary>
public class EventLogLine : IFrameable, ILogRecord
{
    public enum EventsType
    {
        SummerTimeChange, TimeChanged, LogIntervalChanged, StartIntervalChanged, BiodiselReset,
        LogActivationChange, ResetEnergy, PValveOperation, NewMBaddress, NewMBbaudrate, NewMBparity,
        NewAlarmActive, NewAlarmInactive,
    }

    [Flags]
    public enum StatusType
    {
        None = 0, LogActive = 1, BatteryCaution = 2, BatteryCritical = 4, BiodieselActive = 8,
    }

    [Flags]
    public enum ActiveErrors : uint
    {
        None = 0,
        NotReady = 1 << 0, MagVoltageError = 1 << 1, MagFrequencyError = 1 << 2, FlowLineEmpty = 1 << 3,
        NoPressureCalib = 1 << 4, RTCerror = 1 << 5, FlowTooHigh = 1 << 6, NoZeroFlowCalib = 1 << 7,
        CircuitBreakSCCcoil = 1 << 8, NoDataError = 1 << 9,
    }

    public uint Index { get; set; }
    public DateTime Timestamp { get; set; }
    public EventsType EventType { get; set; }
    public StatusType Status { get; set; }
    public ActiveErrors Errors { get; set; }
    public string FwRelease { get; set; }
    public string NewValName { get; set; }
    public string NewValContent { get; set; }

    public int Size => 32;

    public List<byte> ToList()
    {
        List<byte> b = new List<byte>(LEconverter.toLEArray(Index));
        b.AddRange(new[] { (byte)Timestamp.Hour, (byte)Timestamp.Minute, (byte)Timestamp.Day, (byte)Timestamp.Month, (byte)(Timestamp.Year - 2000), (byte)EventType, (byte)Status });
        b.AddRange(LEconverter.toLEArray((uint)Errors));
        string[] fw = (FwRelease ?? "0.0").Split('.');
        b.Add(Convert.ToByte(fw[0], 16));
        b.Add(Convert.ToByte(fw[1], 16));
        string val = NewValName == null ? NewValContent ?? "" : NewValName + "=" + NewValContent;
        b.AddRange(Encoding.ASCII.GetBytes(val.PadRight(15, '\0').Substring(0, 15)));
        return b;
    }

    public CommandResult Extract(List<byte> buff)
    {
        if (buff.Count < Size)
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "Short log record");
        byte[] b = buff.GetRange(0, Size).ToArray();
        buff.RemoveRange(0, Size);
        Index = LEconverter.LEArrayToUInt32(b, 0);
        Timestamp = LogDateTime.Decode(b[4..9]);
        EventType = (EventsType)b[9];
        Status = (StatusType)b[10];
        Errors = (ActiveErrors)LEconverter.LEArrayToUInt32(b, 11);
        FwRelease = b[15].ToString("X2") + "." + b[16].ToString("X2");
        string val = Encoding.ASCII.GetString(b, 17, 15).TrimEnd('\0');
        int eq = val.IndexOf('=');
        NewValName = eq < 0 ? null : val.Substring(0, eq);
        NewValContent = eq < 0 ? val : val.Substring(eq + 1);
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}

/// <summary>
/// GSM board event: id (UInt16), time as TargetDateTime reads it (8 bytes), battery voltage
/// (float), source, then the message as zero-terminated ASCII (17 bytes).
/// </summary>
public class GsmEventsLine : IFrameable, ILogRecord
{
    public ushort Id { get; set; }
    public DateTime Timestamp { get; set; }
    public float VBatt { get; set; }
    public GsmEventsSources Source { get; set; }
    public string Message { get; set; }

    public int Size => 32;

    public List<byte> ToList()
    {
        List<byte> b = new List<byte>(LEconverter.toLEArray(Id));
        b.AddRange(new[] { (byte)Timestamp.Second, (byte)Timestamp.Minute, (byte)Timestamp.Hour, (byte)0, (byte)Timestamp.Day, (byte)Timestamp.Month });
        b.AddRange(LEconverter.toLEArray((ushort)Timestamp.Year));
        b.AddRange(LEconverter.toLEArray(VBatt));
        b.Add((byte)Source);
        b.AddRange(Encoding.ASCII.GetBytes((Message ?? "").PadRight(17, '\0').Substring(0, 17)));
        return b;
    }

    public CommandResult Extract(List<byte> buff)
    {
        if (buff.Count < Size)
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "Short log record");
        byte[] b = buff.GetRange(0, Size).ToArray();
        buff.RemoveRange(0, Size);
        Id = LEconverter.LEArrayToUInt16(b, 0);
        TargetDateTime t = new TargetDateTime();
        t.Decode(new List<byte>(b[2..10]));
        Timestamp = t.Date;
        VBatt = LEconverter.LEArrayToSingle(b, 10);
        Source = (GsmEventsSources)b[14];
        Message = Encoding.ASCII.GetString(b, 15, 17).Split('\0')[0];
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}

public static class GsmEvents
{
    /// <summary>
    /// The GSM event record held in the given bytes.
    /// </summary>
    public static GsmEventsLine Decode(byte[] record)
    {
        GsmEventsLine line = new GsmEventsLine();
        line.Extract(new List<byte>(record));
        return line;
    }
}

/// <summary>
/// A line of the Bluetooth board's bootloader log (ReadOnlyParameters.BslRecords).
/// </summary>
public class BslLogLine
{
}
