/*
 * Each member is a distinct single bit of one byte.
 */
namespace UniversalConnect.Modbus;

public enum BitField
{
    GP_out = 0x01,
    Freq_Out = 0x02,
    Pulse_Out = 0x04,
    nc = 0x08,
    EXP1 = 0x10,
    EXP2 = 0x20,
    EXP3 = 0x40,
    EXP4 = 0x80
}
