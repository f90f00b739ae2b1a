using System;
using System.Collections.Generic;

namespace UniversalConnect.Memory
{
    /// <summary>
    /// Class to represent a record containing a data chunk
    /// </summary>
    public class MemRecord
    {
        private uint _address;
        private List<byte> _data;

        public uint address { get { return _address; } set { _address = value; } }
        /// <summary>
        /// Length is always the live byte count of data.
        /// </summary>
        public int length { get { return _data.Count; } }

        /// <summary>
        /// Setter replaces the list itself, so length follows the new list.
        /// </summary>
        public List<byte> data { get { return _data; } set { _data = value; } }

        /// <summary>
        /// Clear any data and coordinate inside the record
        /// </summary>
        public void clear()
        {
            _address = 0;
            _data.Clear();
        }
        //-------------------------------------------------------------------

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MemRecord()
        {
            _data = new List<byte>();
            clear();
        }
        //-------------------------------------------------------------------

        public MemRecord(MemRecord rhs)
        {
            _address = rhs.address;
            // Copies the bytes into a new list, so changes to the copy do not affect rhs.
            _data = new List<byte>(rhs.data);
        }//Copy Constructor
    }//MemRecord
}
