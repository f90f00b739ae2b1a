/*
 * Declares the GSM board's runtime variables as small classes, each inheriting its value encoding
 * (Int32, byte, string or raw data) from its base and adding an ID, a GSMAddresses value and a
 * fixed display label. The classes hold no state of their own, so any stored value lives in the
 * base types. The seven classes from System_Info on derive Address by casting ID, so their address
 * number always equals their ID. The earlier classes take Address from a named enum member
 * instead, whose number is set where GSMAddresses is defined.
 */
namespace UniversalConnect.StdCommands
{
    /// <summary>
    /// IDs for runtime values start at 0x100 (256), above every configuration ID in the other list.
    /// </summary>
    public class Operator_Connecteted : WritableInt32TargetVariable, IGSMvariable, ITargetWritable
    {
        /// <summary>
        /// The empty constructor does no setup, so a new instance starts with whatever its base
        /// type initialises.
        /// </summary>
        public Operator_Connecteted() { }

        /// <summary>
        /// Returns a fixed Italian label, not the current value, so printing the object never shows
        /// what was read or written.
        /// </summary>
        public override string ToString() { return "Connesso all Operatore"; }

        public uint ID
        {
            // Stored as a signed 32-bit value, the only Int32 type among these variables.
            get { return 0x100; }
        }

        public GSMAddresses Address
        {
            // Address and ID are separate members here, and nothing in this class ties the enum
            // member's number to 0x100.
            get { return GSMAddresses.Operator_Connecteted; }
        }
    }

    /// <summary>
    /// Byte-backed like Mail_Send, so the signal value is limited to 0 to 255.
    /// </summary>
    public class Signal_strength : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Signal_strength() { }

        public override string ToString() { return "Forza Segnale GSM"; }

        public uint ID
        {
            get { return 0x101; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Signal_strength; }
        }
    }

    /// <summary>
    /// String-backed, so the operator name is carried as text.
    /// </summary>
    public class Operator_name : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Operator_name() { }

        public override string ToString() { return "Nome Operatore"; }

        public uint ID
        {
            get { return 0x102; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Operator_name; }
        }
    }

    /// <summary>
    /// String-backed, so the body is text, while the attachment in Mail_Attachment is carried as
    /// raw data.
    /// </summary>
    public class Mail_Body : WritableStringTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_Body() { }

        public override string ToString() { return "Corpo della Mail"; }

        public uint ID
        {
            get { return 0x103; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_Body; }
        }
    }

    /// <summary>
    /// The only class here with a raw data base type, so the attachment is carried as bytes rather
    /// than as a string.
    /// </summary>
    public class Mail_Attachment : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_Attachment() { }

        public override string ToString() { return "Allegato Mail"; }

        public uint ID
        {
            get { return 0x104; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_Attachment; }
        }
    }

    /// <summary>
    /// One byte, so the value written is limited to 0 to 255.
    /// </summary>
    public class Mail_Send : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_Send() { }

        public override string ToString() { return "Invia Mail al Contato n?"; }

        public uint ID
        {
            get { return 0x105; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_Send; }
        }
    }

    /// <summary>
    /// Byte-backed like Mail_Send, so the contact number it carries is limited to 0 to 255.
    /// </summary>
    public class Mail_Send_Attach : WritableByteTargetVariable, IGSMvariable, ITargetWritable
    {
        public Mail_Send_Attach() { }

        public override string ToString() { return "Invia Mail_Attach al Contato n?"; }

        public uint ID
        {
            // 0x119 is 281; it does not follow 0x105 (261) in sequence.
            get { return 0x119; }
        }

        public GSMAddresses Address
        {
            get { return GSMAddresses.Mail_Send_Attach; }
        }
    }

    // Board readouts whose layout the callers decode (GsmModemInfo, GsmEvents, GsmNetwork...). They
    // have no GSMAddresses member yet, so Address carries the ID.
    public class System_Info : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        /// <summary>
        /// No constructor is declared, so the implicit parameterless one applies, with the same
        /// effect as the empty constructors above.
        /// </summary>
        public override string ToString() { return "GSM board system info"; }

        public uint ID => 0x121;

        /// <summary>
        /// The cast needs no matching enum name: ID 0x121 (289) becomes a GSMAddresses with
        /// underlying value 289, and calling ToString on it prints "289" if no member has that
        /// value.
        /// </summary>
        public GSMAddresses Address => (GSMAddresses)ID;
    }

    public class Modem_Info : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        public override string ToString() { return "GSM modem info"; }

        /// <summary>
        /// IDs 0x121 to 0x127 run without gaps across these seven classes.
        /// </summary>
        public uint ID => 0x122;

        public GSMAddresses Address => (GSMAddresses)ID;
    }

    public class IP_Address : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        public override string ToString() { return "GSM IP address"; }

        public uint ID => 0x123;

        public GSMAddresses Address => (GSMAddresses)ID;
    }

    public class Last_Event : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        public override string ToString() { return "GSM last event"; }

        public uint ID => 0x124;

        public GSMAddresses Address => (GSMAddresses)ID;
    }

    public class Last_Log : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        public override string ToString() { return "GSM last log row"; }

        public uint ID => 0x125;

        public GSMAddresses Address => (GSMAddresses)ID;
    }

    public class DataLog_Memory_Info : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        public override string ToString() { return "GSM log memory info"; }

        public uint ID => 0x126;

        public GSMAddresses Address => (GSMAddresses)ID;
    }

    public class Networks_List : WritableDataTargetVariable, IGSMvariable, ITargetWritable
    {
        public override string ToString() { return "GSM available networks"; }

        /// <summary>
        /// 0x127 (295) is the highest ID in this namespace.
        /// </summary>
        public uint ID => 0x127;

        public GSMAddresses Address => (GSMAddresses)ID;
    }
}
