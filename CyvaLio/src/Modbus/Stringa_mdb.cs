namespace CyvaLio.Modbus
{
    /// <summary>
    /// Holds a text of up to two characters per register (first character in the high byte) across
    /// registers address..address_end of the shared MC608 table row cmd; unused bytes are 0.
    /// </summary>
    public class Stringa_mdb : UniversalConnect.Modbus.ModbusRegister
    {
        public Stringa_mdb(ushort _addr, byte _cmd, ushort _registers)
        {
            address = _addr;
            address_end = (ushort)(address + _registers - 1);
            cmd = _cmd;
        }

        public string Stringa_Modbus
        {
            get
            {
                var s = new System.Text.StringBuilder();
                for (int a = address; a <= address_end; a++)
                    foreach (int c in new[] { MC608.Instance.Registers[cmd, a] >> 8, MC608.Instance.Registers[cmd, a] & 0xFF })
                        if (c != 0) s.Append((char)c);
                return s.ToString();
            }
            set
            {
                string v = value ?? "";
                for (int a = address, i = 0; a <= address_end; a++, i += 2)
                    MC608.Instance.Registers[cmd, a] = (ushort)((i < v.Length ? (byte)v[i] : 0) << 8 | (i + 1 < v.Length ? (byte)v[i + 1] : 0));
            }
        }
    }
}
