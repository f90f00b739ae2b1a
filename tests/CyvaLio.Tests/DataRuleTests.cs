using System.Reflection;
using UniversalConnect.StdCommands;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// The rule the database reads rest on: the local database stores the enums of a log row, an event and
/// a GSM event as their text (AddLog, AddEvent, AddGsmEvent) and SqLiteDataAccess turns that text back.
/// </summary>
public class DataRuleTests
{
    static T Read<T>(string method, string text) =>
        (T)typeof(SqLiteDataAccess).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SqLiteDataAccess.Instance, [text]);

    static void ReadBack<T>(string method, params T[] values) where T : struct, Enum
    {
        foreach (T v in values.Length == 0 ? Enum.GetValues<T>() : values)
            Assert.Equal(v, Read<T>(method, v.ToString()));
    }

    [Fact]
    public void StoredEnumTextsReadBack()
    {
        ReadBack<DataLogLine.DataLogError>("StringToDataLogError", 0, (DataLogLine.DataLogError)0x2A, (DataLogLine.DataLogError)0x81, DataLogLine.DataLogError.rowDummy);
        Assert.Equal((DataLogLine.DataLogError)0x03, Read<DataLogLine.DataLogError>("StringToDataLogError", "NotReady--MagVoltageError"));   // older stored text
        ReadBack<DataLogLine.DataLogType>("StringToDataLogType");
        ReadBack<EventLogLine.EventsType>("StringToEventsType");
        ReadBack<EventLogLine.StatusType>("StringToStatusType", 0, (EventLogLine.StatusType)0xF, EventLogLine.StatusType.BatteryCaution);
        ReadBack<EventLogLine.ActiveErrors>("StringToActiveErrors", 0, (EventLogLine.ActiveErrors)0x3FF, EventLogLine.ActiveErrors.FlowTooHigh);
        ReadBack<GsmEventsSources>("StringToGsmEventsType");
    }
}
