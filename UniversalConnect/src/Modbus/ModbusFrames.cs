/*
 * Defines the register span that the read and write command classes take as first and last
 * arguments, plus static Modbus values they share.
 */
namespace UniversalConnect.Modbus
{
    /// <summary>
    /// Requests cover the first object's address through the last object's address_end, inclusive.
    /// They take their function code from the first object.
    /// </summary>
    public class ModbusRegister
    {
        private ushort _address;
        private ushort _address_end;
        private byte m_cmd;

        public ushort address { 
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        public ushort address_end
        {
            get
            {
                return _address_end;
            }
            set
            {
                _address_end = value;
            }

        }

        public byte cmd {
            get
            {
                return m_cmd;
            }
            set
            {
                m_cmd = value;
            }
        }
    }

    public   class Info
    {
       public static bool Reverse_mdb = false;
       /// <summary>
       /// Shared by all command instances: each finished command sets it true on failure and false
       /// on success, so it reflects only the latest one.
       /// </summary>
       public static bool error_mdb = false;
       public static byte Slave_ID;
       /// <summary>
       /// Modbus function codes: 3 reads holding registers, 4 reads input registers, 0x10 writes
       /// multiple registers.
       /// </summary>
       public const byte CMD3 = 0x03;
       public const byte CMD4 = 0x04;
       public const byte CMD16 = 0x10;
    }
    
}
