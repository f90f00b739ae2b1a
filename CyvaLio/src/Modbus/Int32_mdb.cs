namespace CyvaLio.Modbus
{
    /// <summary>
    /// Holds one 32-bit integer across two consecutive registers of the shared MC608 table row cmd.
    /// </summary>
    public class Int32_mdb : UniversalConnect.Modbus.ModbusRegister
    {
        public Int32_mdb(ushort _addr, byte _cmd)
        {
            address = _addr;
            address_end = (ushort)(address + 1);
            cmd = _cmd;
        }

        /// <summary>
        /// Word order as Float32_mdb.
        /// </summary>
        public int Int32_Modbus
        {
            get
            {
                ushort[,] r = MC608.Instance.Registers;
                ushort lo = UniversalConnect.Modbus.Info.Reverse_mdb ? r[cmd, address + 1] : r[cmd, address];
                ushort hi = UniversalConnect.Modbus.Info.Reverse_mdb ? r[cmd, address] : r[cmd, address + 1];
                return (int)(lo | (uint)hi << 16);
            }
            set
            {
                ushort[,] r = MC608.Instance.Registers;
                r[cmd, address + (UniversalConnect.Modbus.Info.Reverse_mdb ? 1 : 0)] = (ushort)value;
                r[cmd, address + (UniversalConnect.Modbus.Info.Reverse_mdb ? 0 : 1)] = (ushort)((uint)value >> 16);
            }
        }
    }
}
