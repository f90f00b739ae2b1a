/*
 * Wraps each MC608 value in an observable object that pairs a register wrapper with a typed value
 * and its display text. Param<T, TInfo> fixes the load sequence: the subclass's Read pulls the
 * typed value through its wrapper, then ValAsString is rebuilt from that value. The concrete kinds
 * differ only in which wrapper accessor they read and write. Store writes Value back and ignores
 * ValAsString, so an edit reaches the register table only if it lands in Value.
 */
using System;

namespace CyvaLio.Modbus
{
    /// <summary>
    /// The kinds of MC608 value the pages show and edit. Each keeps a copy of its registers (Info):
    /// Load takes it from the register table, Store puts it back for the next write.
    /// </summary>
    public class MB_Params
    {
        /// <summary>
        /// Non-generic base so mixed kinds can share one array and be loaded or stored in one loop,
        /// as MC608 does with its settings.
        /// </summary>
        public abstract class Param : ObservableObject
        {
            public string Name { get; init; }
            private string _valAsString;
            public string ValAsString
            {
                get { return _valAsString; }
                set { if (value != _valAsString) { _valAsString = value; OnPropertyChanged(nameof(ValAsString)); } }
            }
            public abstract void Load();
            public abstract void Store();
        }

        public abstract class Param<T, TInfo> : Param where TInfo : UniversalConnect.Modbus.ModbusRegister
        {
            private T _value;
            public T Value
            {
                get { return _value; }
                // The static Equals(object, object) copes with null for the string kind, so
                // clearing a text value raises no exception.
                set { if (!Equals(value, _value)) { _value = value; OnPropertyChanged(nameof(Value)); } }
            }
            public TInfo Info { get; init; }
            /// <summary>Text of a value (a unit's name); its number when null.</summary>
            public Func<T, string> Text { get; init; }
            /// <summary>
            /// Value is set first so the text is built from the new value. Without Text,
            /// Convert.ToString follows the current culture, so 2.5f may show as "2.5" or "2,5".
            /// </summary>
            public override void Load()
            {
                Value = Read();
                ValAsString = Text != null ? Text(Value) : Convert.ToString(Value);
            }
            protected abstract T Read();
        }

        public class MB_RegisterParam : Param<ushort, Registro_mdb>
        {
            protected override ushort Read() => Info.Reg_value;
            public override void Store() => Info.Reg_value = Value;
        }

        public class MB_FloatParam : Param<float, Float32_mdb>
        {
            protected override float Read() => Info.Float_Modbus;
            public override void Store() => Info.Float_Modbus = Value;
        }

        public class MB_Int32Param : Param<int, Int32_mdb>
        {
            protected override int Read() => Info.Int32_Modbus;
            public override void Store() => Info.Int32_Modbus = Value;
        }

        /// <summary>
        /// Same register pair as MB_Int32Param, seen unsigned; the casts keep the bits. Example:
        /// words 0xFFFF, 0xFFFF read as -1 and become 4294967295.
        /// </summary>
        public class MB_UInt32Param : Param<uint, Int32_mdb>
        {
            protected override uint Read() => (uint)Info.Int32_Modbus;
            public override void Store() => Info.Int32_Modbus = (int)Value;
        }

        public class MB_StringaParam : Param<string, Stringa_mdb>
        {
            protected override string Read() => Info.Stringa_Modbus;
            public override void Store() => Info.Stringa_Modbus = Value;
        }
    }
}
