/*
 * Radio access modes, read as a 32-bit value at offset 44 of each GsmNetwork record.
 */
namespace UniversalConnect.StdCommands
{
    public enum NetworkModes
    {
        GSM = 0,
        GSM_Compact = 1,
        UTRAN = 2,
        GSM_EGPRS = 3,
        UTRAN_HSDPA = 4,
        UTRAN_HSUPA = 5,
        UTRAN_HSDPA_HSUPA = 6,
        E_UTRAN = 7,
        EC_GSM_IoT = 8,
        E_UTRAN_NB_S1_mode = 9,
    }
}
