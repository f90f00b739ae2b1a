/*
 * Kinds of data-log record, numbered 0 to 5 by which measurements are logged alongside flow.
 */
namespace UniversalConnect.StdCommands
{
    public enum GarvavanDataLogType
    {
        FlowOnly = 0x0000,
        FlowAndPressure = 0x0001,
        FlowAndOneTemperature = 0x0002,
        FlowAndOneTempAndPressure = 0x0003,
        FlowAndTwoTemperatures = 0x0004,
        FlowAndPressureAndDeltaTemp = 0x0005,
    }
}
