/*
 * Maps a double-precision value onto four consecutive 16-bit registers of the shared
 * MC608.Instance.Registers table, in the row chosen by cmd. The class keeps no copy of its own, so
 * every property reads or writes that shared table directly. Double_Modbus splits or rebuilds the
 * double's eight bytes through BitConverter. The word order is taken from the global
 * UniversalConnect.Modbus.Info.Reverse_mdb flag at the moment of each call.
 */
using System;

namespace CyvaLio.Modbus
{
    public class Double_mdb : UniversalConnect.Modbus.ModbusRegister
    {
        public Double_mdb(ushort _addr, byte _cmd)
        {
            address = _addr;
            // address_end is the inclusive last register, so a double at address 100 covers
            // registers 100 to 103.
            address_end = (ushort)(address + 3);
            cmd = _cmd;
            Array.Clear(Reg_value, 0, Reg_value.Length);
        }

        public bool reverse = false;

        public ushort[] Reg_value
        {
            // Builds a new four-element array on each call, so editing the returned array does not
            // change the registers.
            get { return new ushort[] { MC608.Instance.Registers[cmd, address], MC608.Instance.Registers[cmd, address + 1], MC608.Instance.Registers[cmd, address + 2], MC608.Instance.Registers[cmd, address + 3],}; }
            set
            {
                // The array must hold at least four elements: extra ones are ignored and fewer
                // throw IndexOutOfRangeException.
                MC608.Instance.Registers[cmd, address] = value[0];
                MC608.Instance.Registers[cmd, address + 1] = value[1];
                MC608.Instance.Registers[cmd, address + 2] = value[2];
                MC608.Instance.Registers[cmd, address + 3] = value[3];
            }
        }
        public double Double_Modbus
        {
            // Reads the live table on every access, so the result reflects any write made to these
            // four cells since the last read.
            get { return Leggi_double_ModBus(MC608.Instance.Registers, address); }
            set { Scrivi_double_ModBus(MC608.Instance.Registers, address, value); }
        }
        private void Scrivi_double_ModBus(ushort[,] mdb_array, ushort address, double valore_double)
        {
            var d_1 = BitConverter.GetBytes(valore_double);

            ushort B1, B2, B3, B4 = 0;
            // Each ushort takes two bytes of the double in BitConverter host order, B1 holding the
            // lowest two bytes.
            B1 = BitConverter.ToUInt16(d_1, 0);
            B2 = BitConverter.ToUInt16(d_1, 2);
            B3 = BitConverter.ToUInt16(d_1, 4);
            B4 = BitConverter.ToUInt16(d_1, 6);

            // UniversalConnect.Modbus.Info.Reverse_mdb sets the word order and Leggi_double_ModBus mirrors it, so a written
            // value reads back unchanged only while the flag stays the same. Example: 1.0 gives
            // bytes 00 00 00 00 00 00 F0 3F, so B4 = 0x3FF0, stored at address+3, or at address
            // when reversed.
            if (UniversalConnect.Modbus.Info.Reverse_mdb)
            {
                mdb_array[cmd, address + 3] = B1;
                mdb_array[cmd, address + 2] = B2;
                mdb_array[cmd, address + 1] = B3;
                mdb_array[cmd, address + 0] = B4;
            }
            else
            {
                mdb_array[cmd, address + 3] = B4;
                mdb_array[cmd, address + 2] = B3;
                mdb_array[cmd, address + 1] = B2;
                mdb_array[cmd, address + 0] = B1;
            }

        }
        private double Leggi_double_ModBus(ushort[,] mdb_array, ushort address)
        {
            // When the flag is set the word order is mirrored, so the register at address supplies
            // the last two bytes. Example: reversed registers 0x3FF0, 0, 0, 0 give bytes 00 00 00
            // 00 00 00 F0 3F on a little-endian host, which is 1.0.
            byte[] value_1 = UniversalConnect.Modbus.Info.Reverse_mdb ? BitConverter.GetBytes(mdb_array[cmd, address + 3]) : BitConverter.GetBytes(mdb_array[cmd, address]);
            byte[] value_2 = UniversalConnect.Modbus.Info.Reverse_mdb ? BitConverter.GetBytes(mdb_array[cmd, address + 2]) : BitConverter.GetBytes(mdb_array[cmd, address + 1]);
            byte[] value_3 = UniversalConnect.Modbus.Info.Reverse_mdb ? BitConverter.GetBytes(mdb_array[cmd, address + 1]) : BitConverter.GetBytes(mdb_array[cmd, address + 2]);
            byte[] value_4 = UniversalConnect.Modbus.Info.Reverse_mdb ? BitConverter.GetBytes(mdb_array[cmd, address]) : BitConverter.GetBytes(mdb_array[cmd, address + 3]);

            byte[] d_1 = new byte[] { value_1[0], value_1[1], value_2[0], value_2[1], value_3[0], value_3[1], value_4[0], value_4[1], };

            return BitConverter.ToDouble(d_1, 0);
        }
    }
}
