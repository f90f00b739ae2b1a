/*
 * Numeric sources of GSM events: values 0 to 9 carry EL_ prefixed names, and values 10 to 18
 * continue the same numbering without a gap for the modem checks that follow.
 */
namespace UniversalConnect.StdCommands
{
    public enum GsmEventsSources
    {
        EL_BOARD_WU = 0,
        EL_READ_LOG = 1,
        EL_MC406_CMD = 2,
        EL_MODEM_WU = 3,
        EL_SMS_SEND = 4,
        EL_MAIL_SEND = 5,
        EL_FTP_SEND = 6,
        EL_PAR_GET = 7,
        EL_FW_UPDATE = 8,
        EL_IP_ERR = 9,
        // Modem checks the local event table stores by name.
        IMEI = 10,
        SignalQuality = 11,
        RegistrationStatus = 12,
        NetworkOperator = 13,
        ATresponse = 14,
        DataTransition = 15,
        SIMstatus = 16,
        SocketBound = 17,
        VoltageSense = 18,
    }
}
