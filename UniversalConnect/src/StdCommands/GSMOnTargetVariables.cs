/*
 * Declares one class per GSM configuration value held on the target. Each class picks its value
 * type only by inheriting a Writable…TargetVariable base (string, UInt16, byte or UInt32). It then
 * adds three constant members: a ToString label, a numeric ID and a GSMAddresses Address. None
 * declares fields, so any value it carries lives in its base class. AllGSMVarsLister creates one
 * instance of every class here, in ascending ID order, and passes them on as ITargetWritable.
 */
namespace UniversalConnect.StdCommands
{
    /// <summary>
    /// The pattern every class in this file repeats: an empty constructor, a fixed label, a
    /// constant ID and a constant Address. A new variable needs a new class with an unused ID and a
    /// GSMAddresses member. It also needs its own entry in AllGSMVarsLister, which lists classes by
    /// hand.
    /// </summary>
    public class Mobile_num_1 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        /// <summary>
        /// Kept parameterless because AllGSMVarsLister creates every variable with a plain new
        /// expression.
        /// </summary>
        public Mobile_num_1() { }

        /// <summary>
        /// The label is a fixed string that does not depend on the value held.
        /// </summary>
        public override string ToString() { return "Mobile Number N 1"; }

        /// <summary>
        /// The five mobile numbers take IDs 1 to 5, matching the digit in each class name.
        /// </summary>
        public uint ID
        {
            get { return 0x1; }
        }

        /// <summary>
        /// ID and Address are declared separately, so changing one does not change the other.
        /// </summary>
        public GSMAddresses Address
        {
            get { return GSMAddresses.Mobile_num_1; }
        }
    }

    /// <summary>
    /// Same shape as Mobile_num_1, with ID 2 and its own enum member.
    /// </summary>
    public class Mobile_num_2 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mobile_num_2() { }

        public override string ToString() { return "Mobile Number N 2"; }

        public uint ID
        {
            get { return 0x2; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mobile_num_2; }
        }
    }

    public class Mobile_num_3 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mobile_num_3() { }

        public override string ToString() { return "Mobile Number N 3"; }

        public uint ID
        {
            get { return 0x3; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mobile_num_3; }
        }
    }

    public class Mobile_num_4 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mobile_num_4() { }

        public override string ToString() { return "Mobile Number N 4"; }

        public uint ID
        {
            get { return 0x4; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mobile_num_4; }
        }
    }

    /// <summary>
    /// Last of the mobile numbers, ID 5.
    /// </summary>
    public class Mobile_num_5 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mobile_num_5() { }

        public override string ToString() { return "Mobile Number N 5"; }

        public uint ID
        {
            get { return 0x5; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mobile_num_5; }
        }
    }

    /// <summary>
    /// The service-centre number takes ID 0x6, straight after Mobile_num_5.
    /// </summary>
    public class SMS_Service_center : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public SMS_Service_center() { }

        public override string ToString() { return "SMS_Service_center"; }

        public uint ID
        {
            get { return 0x6; }
        }

        public GSMAddresses Address
        {
            // The enum member is spelled SMS_Service_Center with a capital C, unlike the class
            // name.
            get { return GSMAddresses.SMS_Service_Center; }
        }
    }

    /// <summary>
    /// The five mail addresses use the literals 0x07, 0x08, 0x09, 0x10 and 0x011, which are the
    /// values 7, 8, 9, 16 and 17.
    /// </summary>
    public class Mail_address_1 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_address_1() { }

        public override string ToString() { return "Mail Address  N 1"; }

        public uint ID
        {
            get { return 0x07; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_address_1; }
        }
    }

    public class Mail_address_2 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_address_2() { }

        public override string ToString() { return "Mail Address  N 2"; }

        public uint ID
        {
            get { return 0x08; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_address_2; }
        }
    }

    public class Mail_address_3 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_address_3() { }

        public override string ToString() { return "Mail Address  N 3"; }

        public uint ID
        {
            get { return 0x09; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_address_3; }
        }
    }
    public class Mail_address_4 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_address_4() { }

        public override string ToString() { return "Mail Address  N 4"; }

        public uint ID
        {
            // 0x10 is 16, not 10. Mail_address_4 sits at index 9 of the lister's list, so an ID
            // cannot be worked out from a list position.
            get { return 0x10; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_address_4; }
        }
    }

    public class Mail_address_5 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_address_5() { }

        public override string ToString() { return "Mail Address  N 5"; }

        public uint ID
        {
            // 0x011 is the same as 0x11, value 17; the leading zero has no effect on a hex
            // literal.
            get { return 0x011; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_address_5; }
        }
    }

    public class Mail_address_sender : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_address_sender() { }

        public override string ToString() { return "Mail Address  sender"; }

        public uint ID
        {
            // 0x013 is 19. No class in this file uses 0x12 (18), so the IDs step from 17 to 19
            // here.
            get { return 0x013; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_address_sender; }
        }
    }

    /// <summary>
    /// The SMTP settings occupy IDs 0x14 to 0x17, and only the port has a non-string type.
    /// </summary>
    public class SMTP_server : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public SMTP_server() { }

        public override string ToString() { return "SMTP Server name"; }

        public uint ID
        {
            get { return 0x14; }
        }

        public GSMAddresses Address
        {
            // The enum member is Smtp_server, cased differently from the class. SMTP_username
            // likewise maps to Smtp_username.
            get { return GSMAddresses.Smtp_server; }
        }
    }

    /// <summary>
    /// The only UInt16 variable in this file; an unsigned 16-bit value spans 0 to 65535.
    /// </summary>
    public class SMTP_Port : WritableUInt16TargetVariable, IGSMvariable, ITargetWritable
    {
        public SMTP_Port() { }

        public override string ToString() { return "SMTP Server Port"; }

        public uint ID
        {
            get { return 0x15; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.SMTP_Port; }
        }
    }

    public class SMTP_username : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public SMTP_username() { }

        public override string ToString() { return "SMTP Server  username"; }

        public uint ID
        {
            get { return 0x16; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Smtp_username; }
        }
    }

    public class Smtp_password : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Smtp_password() { }

        public override string ToString() { return "SMTP Server password"; }

        public uint ID
        {
            get { return 0x17; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Smtp_password; }
        }
    }

    /// <summary>
    /// The APN, its user name and its password use IDs 0x18, 0x19 and 0x20, which are the values
    /// 24, 25 and 32.
    /// </summary>
    public class APN : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public APN() { }

        public override string ToString() { return "APN Access point"; }

        public uint ID
        {
            get { return 0x18; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.APN; }
        }
    }

    public class APN_username : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public APN_username() { }

        public override string ToString() { return "APN user name"; }

        public uint ID
        {
            get { return 0x19; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.APN_username; }
        }
    }

    public class APN_password : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public APN_password() { }

        public override string ToString() { return "APN password"; }

        public uint ID
        {
            get { return 0x20; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.APN_password; }
        }
    }

    /// <summary>
    /// Derives from the string base, so the PIN is held as text and any leading zeros are kept as
    /// characters.
    /// </summary>
    public class SIM_PIN : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public SIM_PIN() { }

        public override string ToString() { return "SIM PIN"; }

        public uint ID
        {
            get { return 0x21; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.SIM_PIN; }
        }
    }

    /// <summary>
    /// One of seven byte-typed variables. The others are the four Days_of_Week classes,
    /// Email_send_by_ftp and Enable_remote_update.
    /// </summary>
    public class En_data_roaming : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public En_data_roaming() { }

        public override string ToString() { return "Enable data roaming"; }

        public uint ID
        {
            get { return 0x22; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.En_data_roaming; }
        }
    }
    /// <summary>
    /// Opens four schedule groups (SMS, email, email attachment, data), each holding three
    /// variables in the same order: Hours as UInt32, Days_of_Week as a byte, and Days_of_Month as
    /// UInt32. Their IDs run from 0x23 to 0x34.
    /// </summary>
    public class Hours_sms : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Hours_sms() { }

        public override string ToString() { return "SMS Hours Selection"; }

        public uint ID
        {
            get { return 0x23; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Hours_sms; }
        }
    }
    /// <summary>
    /// The weekday selection takes a single byte, while the hour and month-day selections in the
    /// same group take 32 bits each.
    /// </summary>
    public class Days_of_Week_sms : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Week_sms() { }

        public override string ToString() { return "SMS Days of Week Selection"; }

        public uint ID
        {
            get { return 0x24; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Week_sms; }
        }
    }

    public class Days_of_Month_sms : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Month_sms() { }

        public override string ToString() { return "SMS Days of Month Selection"; }

        public uint ID
        {
            get { return 0x25; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Month_sms; }
        }
    }

    /// <summary>
    /// The email group repeats the SMS layout with IDs 0x26, 0x27 and 0x28.
    /// </summary>
    public class Hours_email : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Hours_email() { }

        public override string ToString() { return "Email Hours Selection"; }

        public uint ID
        {
            get { return 0x26; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Hours_email; }
        }
    }
    public class Days_of_Week_email : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Week_email() { }

        public override string ToString() { return "Email Days of Week Selection"; }

        public uint ID
        {
            get { return 0x27; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Week_email; }
        }
    }
    public class Days_of_Month_email : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Month_email() { }

        public override string ToString() { return "Email Days of Month Selection"; }

        public uint ID
        {
            get { return 0x28; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Month_email; }
        }
    }

    /// <summary>
    /// The attachment group starts at 0x29 (41).
    /// </summary>
    public class Hours_email_att : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Hours_email_att() { }

        public override string ToString() { return "Email Att. Hours Selection"; }

        public uint ID
        {
            get { return 0x29; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Hours_email_att; }
        }
    }

    public class Days_of_Week_email_att : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Week_email_att() { }

        public override string ToString() { return "Email Att. Days of Week Selection"; }

        public uint ID
        {
            // 0x30 is 48 and follows 0x29 (41) directly in this group. No class in this file uses
            // the values 0x2A to 0x2F.
            get { return 0x30; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Week_email_att; }
        }
    }
    public class Days_of_Month_email_att : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Month_email_att() { }

        public override string ToString() { return "Email Att. Days of Month Selection"; }

        public uint ID
        {
            get { return 0x31; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Month_email_att; }
        }
    }

    /// <summary>
    /// The data schedule, IDs 0x32 to 0x34, has the same layout as the SMS, email and attachment
    /// groups.
    /// </summary>
    public class Hours_Data : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Hours_Data() { }

        public override string ToString() { return "Data Hours Selection"; }

        public uint ID
        {
            get { return 0x32; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Hours_Data; }
        }
    }

    public class Days_of_Week_Data : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Week_Data() { }

        public override string ToString() { return "Data Days of Week Selection"; }

        public uint ID
        {
            get { return 0x33; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Week_Data; }
        }
    }

    public class Days_of_Month_Data : WritableUInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        public Days_of_Month_Data() { }

        public override string ToString() { return "Data Days of Month Selection"; }

        public uint ID
        {
            get { return 0x34; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Days_of_Month_Data; }
        }
    }

    /// <summary>
    /// The FTP server, credentials and three work directories are all strings, with IDs 0x35 to
    /// 0x40.
    /// </summary>
    public class FTP_server : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public FTP_server() { }

        public override string ToString() { return "FTP Server name"; }

        public uint ID
        {
            get { return 0x35; }
        }

        public GSMAddresses Address
        {
            // The enum member is FTP_server_name, not FTP_server.
            get { return GSMAddresses.FTP_server_name; }
        }
    }

    public class FTP_username : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public FTP_username() { }

        public override string ToString() { return "FTP Server user name"; }

        public uint ID
        {
            get { return 0x36; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.FTP_username; }
        }
    }

    public class FTP_password : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public FTP_password() { }

        public override string ToString() { return "FTP Server password"; }

        public uint ID
        {
            get { return 0x37; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.FTP_password; }
        }
    }

    public class FTP_workdir_1 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public FTP_workdir_1() { }

        public override string ToString() { return "FTP work directory 1"; }

        public uint ID
        {
            get { return 0x38; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.FTP_workdir_1; }
        }
    }

    public class FTP_workdir_2 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public FTP_workdir_2() { }

        public override string ToString() { return "FTP work directory 2"; }

        public uint ID
        {
            get { return 0x39; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.FTP_workdir_2; }
        }
    }

    public class FTP_workdir_3 : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public FTP_workdir_3() { }

        public override string ToString() { return "FTP work directory 3"; }

        public uint ID
        {
            // 0x40 is 64. After 0x39 (57), no class here uses the values 0x3A to 0x3F.
            get { return 0x40; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.FTP_workdir_3; }
        }
    }

    /// <summary>
    /// A byte flag with ID 0x41, placed after the FTP group.
    /// </summary>
    public class Email_send_by_ftp : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Email_send_by_ftp() { }

        public override string ToString() { return "Email Send By ftp server"; }

        public uint ID
        {
            get { return 0x41; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Email_send_by_ftp; }
        }
    }

    /// <summary>
    /// Sensor_ID and Converter_ID are string identifiers with IDs 0x42 and 0x43. Their labels
    /// repeat the class names, underscores included.
    /// </summary>
    public class Sensor_ID : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Sensor_ID() { }

        public override string ToString() { return "Sensor_ID"; }

        public uint ID
        {
            get { return 0x42; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Sensor_ID; }
        }
    }

    public class Converter_ID : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Converter_ID() { }

        public override string ToString() { return "Converter_ID"; }

        public uint ID
        {
            get { return 0x43; }
        }

        public GSMAddresses Address
        {
            // The enum member is spelled Conveter_ID, and C# requires that exact spelling here.
            get { return GSMAddresses.Conveter_ID; }
        }
    }

    /// <summary>
    /// Holds the highest ID in this file (0x44, value 68) and is the last entry in the lister's
    /// list.
    /// </summary>
    public class Enable_remote_update : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Enable_remote_update() { }

        /// <summary>
        /// The label reads Enable Firmware Update Check, which differs from the class name.
        /// </summary>
        public override string ToString() { return "Enable Firmware Update Check"; }

        public uint ID
        {
            get { return 0x44; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Enable_remote_update; }
        }
    }

}
