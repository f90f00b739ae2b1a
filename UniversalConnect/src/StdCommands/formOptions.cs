/*
 * Declares GSM-side command and status variables. Each is a small class that pairs a writable
 * target-variable base (string, byte, 16-bit or raw data) with the IGSMvariable members ID and
 * Address. Every class returns a fixed label from ToString, a constant numeric ID and one
 * GSMAddresses member, and keeps no state beyond what its base class holds. The one exception is
 * Modem_Reset, which redeclares Value. Code working through IGSMvariable can read ID and Address
 * without knowing the concrete type, while the base class decides how the value is stored.
 */
namespace UniversalConnect.StdCommands
{
    public class SMS_Body : WritableStringTargetVariable, IGSMvariable
    {
        public SMS_Body() : base()
        {
        }
        /// <summary>
        /// ToString gives this fixed label, never the stored value, so formatting the object as
        /// text shows the label whatever value it holds.
        /// </summary>
        public override string ToString() { return "Messagio dell SMS"; }

        public uint ID
        {
            // ID is a constant shared by every instance of the class. The IDs in this file are
            // distinct and rise in declaration order (262 to 265, 272 to 280, then 288), so a new
            // variable needs a number not already used here.
            get { return 262u; }
        }

        /// <summary>
        /// Address returns the GSMAddresses member of the same name, so ID and Address are two
        /// separate identifiers for one variable and both must change if the variable is
        /// renumbered.
        /// </summary>
        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.SMS_Body;
            }
        }
    }

    /// <summary>
    /// Byte-valued, so the value written for this command is limited to 0–255.
    /// </summary>
    public class SMS_Send : WritableByteTargetVariable, IGSMvariable
    {
        public SMS_Send() : base()
        {
        }
        public override string ToString() { return "Invia SMS al Contato n?"; }

        public uint ID
        {
            get { return 263u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.SMS_Send;
            }
        }
    }

    public class SMS_Sending_Status : WritableByteTargetVariable, IGSMvariable
    {
        public SMS_Sending_Status() : base()
        {
        }
        public override string ToString() { return "Stato Invio SMS"; }

        public uint ID
        {
            get { return 264u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.SMS_Sending_Status;
            }
        }
    }

    public class Mail_Sending_Status : WritableByteTargetVariable, IGSMvariable
    {
        public Mail_Sending_Status() : base()
        {
        }
        public override string ToString() { return "Stato Invio Mail"; }

        public uint ID
        {
            get { return 265u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.Mail_Sending_Status;
            }
        }
    }

    public class FTP_Test_Connection : WritableByteTargetVariable, IGSMvariable
    {
        public FTP_Test_Connection() : base()
        {
        }
        public override string ToString() { return "FTP Test  Connection"; }

        /// <summary>
        /// The IDs jump from 265 to 272 here.
        /// </summary>
        public uint ID
        {
            get { return 272u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.FTP_Test_Connection;
            }
        }
    }

    public class Data_Test_Connection : WritableByteTargetVariable, IGSMvariable
    {
        public Data_Test_Connection() : base()
        {
        }
        public override string ToString() { return "Data Test  Connection"; }

        public uint ID
        {
            get { return 273u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.Data_Test_Connection;
            }
        }
    }

    public class FTP_Test_Status : WritableByteTargetVariable, IGSMvariable
    {
        public FTP_Test_Status() : base()
        {
        }
        public override string ToString() { return "FTP Test  Connection Status"; }
        public uint ID
        {
            get { return 274u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.FTP_Test_Status;
            }
        }
    }

    public class Data_Test_Status : WritableByteTargetVariable, IGSMvariable
    {
        public Data_Test_Status() : base()
        {
        }
        public override string ToString() { return "Data Test  Connection Status"; }

        public uint ID
        {
            get { return 275u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.Data_Test_Status;
            }
        }
    }

    /// <summary>
    /// Sync_Date_Time and Get_Date_Time are string-valued, unlike the byte-valued test and status
    /// entries above.
    /// </summary>
    public class Sync_Date_Time : WritableStringTargetVariable, IGSMvariable
    {
        public Sync_Date_Time() : base()
        {
        }
        public override string ToString() { return "Sincronisa Data Ora"; }

        public uint ID
        {
            get { return 276u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.Sync_Date_Time;
            }
        }
    }

    public class Get_Date_Time : WritableStringTargetVariable, IGSMvariable
    {
        public Get_Date_Time() : base()
        {
        }
        public override string ToString() { return "Get_Date_Time Modem GSM"; }

        public uint ID
        {
            get { return 277u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.Get_Date_Time;
            }
        }
    }
       
    /// <summary>
    /// The reset and shutdown commands, like RESET_EEprom, carry a 16-bit value, and each label
    /// states its key value next to the command name.
    /// </summary>
    public class Modem_Reset : WritableUInt16TargetVariable, IGSMvariable
    {
        public Modem_Reset() : base()
        {

        }
        public override string ToString() { return "Modem_Reset key = 18373(0x47C5)"; }

        /// <summary>
        /// This Value has neither the override nor the new modifier, so it hides the inherited
        /// Value. Only code holding a Modem_Reset-typed reference reaches this accessor; code typed
        /// as the base class uses the base property.
        /// </summary>
        public virtual ushort Value {
            get {
                return base.Value;
            }

            set {
                // The setter writes the backing field _value directly instead of calling the base
                // setter, so anything the base setter does on assignment is bypassed on this path.
                _value = value;                
            }
        }

        public uint ID
        {
            get { return 278u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.Modem_Reset;
            }
        }

    }

    public class Modem_shutdown : WritableUInt16TargetVariable, IGSMvariable
    {
        public Modem_shutdown() : base()
        {
        }
        public override string ToString() { return "Modem_shutdown key = 22483 (0x57D3)"; }

        public uint ID
        {
            get { return 279u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.Modem_shutdown;
            }
        }
    }

    /// <summary>
    /// GSM_Status derives from WritableDataTargetVariable, so its value is raw data rather than a
    /// number or a string.
    /// </summary>
    public class GSM_Status : WritableDataTargetVariable, IGSMvariable
    {
        public GSM_Status() : base()
        {
        }
        public override string ToString() { return "Stato GSM"; }

        public uint ID
        {
            get { return 280u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.GSM_Status;
            }
        }
    }

    public class RESET_EEprom : WritableUInt16TargetVariable, IGSMvariable
    {
        public RESET_EEprom() : base()
        {
        }
        public override string ToString() { return "RESET EEPROM  key = 26993 (0x6971)"; }

        public uint ID
        {
            // 288 follows a gap after 280. The Address below is GSMAddresses.RESET_EEPROM, whose
            // casing differs from the class name.
            get { return 288u; }
        }

        public GSMAddresses Address
        {
            get
            {
                return GSMAddresses.RESET_EEPROM;
            }
        }
    }
    
}
