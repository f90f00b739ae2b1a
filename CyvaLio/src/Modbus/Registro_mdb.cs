/*
 * Exposes one 16-bit register of the shared MC608.Instance.Registers table as a word, a boolean,
 * either byte or a decimal string. Every one of these views reads and writes the live cell at
 * [cmd, address].
 */
namespace CyvaLio.Modbus
{
    public class Registro_mdb : UniversalConnect.Modbus.ModbusRegister
    {
        public Registro_mdb(ushort _addr, byte _cmd)
        {
            address = _addr;
            address_end = _addr;
            cmd = _cmd;
            // Writing zero here clears whatever the shared cell held before this object was built.
            Reg_value = 0;
            bool_value = false;
        }

        public new bool bool_value
        {
            // Only exactly 1 reads as true, so any other nonzero value reads false.
            get { return MC608.Instance.Registers[cmd, address] == 1 ? true : false; }
            set { if (value) MC608.Instance.Registers[cmd, address] = 1; else MC608.Instance.Registers[cmd, address] = 0; }
        }
        public ushort Reg_value
        {
            get { return MC608.Instance.Registers[cmd, address]; }
            set { MC608.Instance.Registers[cmd, address] = value; }
        }
        public byte LSB_Byte
        {
            get { return (byte)(MC608.Instance.Registers[cmd, address]); }
            // & binds before |, so the high byte is kept and the low byte replaced: 0x12AB set
            // with 0x34 gives 0x1234.
            set { MC608.Instance.Registers[cmd, address] = (ushort)(value | MC608.Instance.Registers[cmd, address] & 0xFF00); }
        }
        public byte MSB_Byte
        {
            get { return (byte)(MC608.Instance.Registers[cmd, address] >> 8); }
            set { MC608.Instance.Registers[cmd, address] = (ushort)((value << 8) | MC608.Instance.Registers[cmd, address] & 0x00FF); }
        }

        public string ValAsString => $"{MC608.Instance.Registers[cmd, address]}";
    }
}
