using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Data log row of the GSM board (its last-log readout and the rows of its .bin log files), Size
/// bytes: time as TargetDateTime reads it (8), log type (UInt16), errors (UInt16), then Flow,
/// TotalPositive, TotalNegative, Pressure, Temperature1, Temperature2 (floats). The board's layout is
/// not in the sources: this one is assumed.
/// </summary>
public class GarvavanDataLog : ILogRecord
{
    public const int Size = 36;

    public DateTime Timestamp { get; set; }
    public GarvavanDataLogType LogType { get; set; }
    public GarvavanDataLogError Errors { get; set; }
    public float Flow { get; set; }
    public float TotalPositive { get; set; }
    public float TotalNegative { get; set; }
    public float Pressure { get; set; }
    public float Temperature1 { get; set; }
    public float Temperature2 { get; set; }

    public static GarvavanDataLog Decode(byte[] record)
    {
        TargetDateTime t = new TargetDateTime();
        t.Decode(new List<byte>(record[0..8]));
        return new GarvavanDataLog
        {
            Timestamp = t.Date,
            LogType = (GarvavanDataLogType)LEconverter.LEArrayToUInt16(record, 8),
            Errors = (GarvavanDataLogError)LEconverter.LEArrayToUInt16(record, 10),
            Flow = LEconverter.LEArrayToSingle(record, 12),
            TotalPositive = LEconverter.LEArrayToSingle(record, 16),
            TotalNegative = LEconverter.LEArrayToSingle(record, 20),
            Pressure = LEconverter.LEArrayToSingle(record, 24),
            Temperature1 = LEconverter.LEArrayToSingle(record, 28),
            Temperature2 = LEconverter.LEArrayToSingle(record, 32),
        };
    }
}
