/*
 * Describes the Modbus data length as an EEPROM-backed enum with ID 1, whose numeric values map to
 * the readable labels 5 to 8 bits.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class RS485_IO_DATA_LENGHT : WritableEnumTargetVariable, IEEPROMvariable
    {

        public uint ID { get => 1; }

        public constants.EEPROMAddresses Address { get => constants.EEPROMAddresses.RS485_IO_DATA_LENGHT_ADDR; }

        /// <summary>
        /// Cache for the option table, which stays null until Options is first read.
        /// </summary>
        private Dictionary<int, string> _optionList;

        /// <summary>
        /// Builds the table once on first access and returns the same instance afterward, so any
        /// edit a caller makes to it is seen by every later read; for example, a stored value of 2
        /// maps to 7 bits.
        /// </summary>
        public override IDictionary<int, string> Options
        {
            get
            {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "5 bits");
                    _optionList.Add(1, "6 bits");
                    _optionList.Add(2, "7 bits");
                    _optionList.Add(3, "8 bits");

                }
                return _optionList;
            }
        }

        public override string ToString()
        {
            return "Modbus Data Lenght";
        }
        public RS485_IO_DATA_LENGHT() { }
        /// <summary>
        /// The value is taken as a byte, so option keys must stay within 0 to 255.
        /// </summary>
        public RS485_IO_DATA_LENGHT(byte val) : base(val) { }

    }

}
