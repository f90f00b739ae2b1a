using System;

namespace CyvaLio.Modbus
{
    /// <summary>
    /// Holds one float across two consecutive registers of the shared MC608 table row cmd.
    /// </summary>
    public class Float32_mdb : UniversalConnect.Modbus.ModbusRegister
    {
        public Float32_mdb(ushort _addr, byte _cmd)
        {
            address = _addr;
            address_end = (ushort)(address + 1);
            cmd = _cmd;
        }

        /// <summary>
        /// Low word first, or high word first while Info.Reverse_mdb is set, as Double_mdb does.
        /// </summary>
        public float Float_Modbus
        {
            get
            {
                ushort[,] r = MC608.Instance.Registers;
                ushort lo = UniversalConnect.Modbus.Info.Reverse_mdb ? r[cmd, address + 1] : r[cmd, address];
                ushort hi = UniversalConnect.Modbus.Info.Reverse_mdb ? r[cmd, address] : r[cmd, address + 1];
                return BitConverter.ToSingle(BitConverter.GetBytes(lo | (uint)hi << 16), 0);
            }
            set
            {
                uint v = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
                ushort[,] r = MC608.Instance.Registers;
                r[cmd, address + (UniversalConnect.Modbus.Info.Reverse_mdb ? 1 : 0)] = (ushort)v;
                r[cmd, address + (UniversalConnect.Modbus.Info.Reverse_mdb ? 0 : 1)] = (ushort)(v >> 16);
            }
        }
    }
}
