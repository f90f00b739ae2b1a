/*
 * Gives two views of the same stored Bluetooth on-interval byte. Both classes report ID 95 and
 * BT_ON_INTERVAL_ADDR but label the byte differently. The first maps 0 to 9 through off, timed
 * intervals and always on, while the ULP variant maps only 0 to 2. Each class builds its table on
 * the first read of Options and keeps it per instance.
 */
using System.Collections.Generic;

namespace UniversalConnect.StdCommands
{
    public class BT_ON_INTERVAL : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public BT_ON_INTERVAL() { }
        public BT_ON_INTERVAL(byte val) : base(val) { }

        public override string ToString()
        {
            return "bluetooth on interval";
        }

        public uint ID { get { return 95; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.BT_ON_INTERVAL_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                // Keys run in order of lengthening interval. 0 and 9 are the two fixed states, and
                // 1 to 8 climb from 30 seconds to 60 minutes.
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "always off");
                    _optionList.Add(1, "on every 30 sec");
                    _optionList.Add(2, "on every 1 min");
                    _optionList.Add(3, "on every 2 min");
                    _optionList.Add(4, "on every 5 min");
                    _optionList.Add(5, "on every 10 min");
                    _optionList.Add(6, "on every 15 min");
                    _optionList.Add(7, "on every 30 min");
                    _optionList.Add(8, "on every 60 min");
                    _optionList.Add(9, "always on");
                }
                return _optionList;
            }
        }
    }

    public class BT_ON_INTERVAL_ULP : WritableEnumTargetVariable, IEEPROMvariable
    {
        private Dictionary<int, string> _optionList;

        public BT_ON_INTERVAL_ULP() { }
        public BT_ON_INTERVAL_ULP(byte val) : base(val) { }

        public override string ToString()
        {
            return "bluetooth on interval";
        }

        /// <summary>
        /// This class has the same ID and address as BT_ON_INTERVAL, so a stored 1 reads as "on
        /// every 30 sec" there but "always on" here.
        /// </summary>
        public uint ID { get { return 95; } }
        public EEPROMAddresses Address { get { return EEPROMAddresses.BT_ON_INTERVAL_ADDR; } }

        public override IDictionary<int, string> Options {
            get {
                if (_optionList == null)
                {
                    _optionList = new Dictionary<int, string>();
                    _optionList.Add(0, "always off");
                    _optionList.Add(1, "always on");
                    _optionList.Add(2, "manual");
                }
                return _optionList;
            }
        }
    }

}
