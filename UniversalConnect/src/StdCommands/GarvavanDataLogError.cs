/*
 * Error codes for a data-log record, written as hexadecimal masks from 0x0001 up to 0x0080.
 */
namespace UniversalConnect.StdCommands
{
    public enum GarvavanDataLogError
    {
        ExcFailure = 0x0001,
        EmptyPipe = 0x0002,
        FlowMax = 0x0004,
        FlowMin = 0x0008,
        Com420mA = 0x000c,
        PulsesOverlap = 0x0010,
        ADCrange = 0x0020,
        InputStage = 0x0040,
        MeasElectrodeDry = 0x0080,
    }
}
