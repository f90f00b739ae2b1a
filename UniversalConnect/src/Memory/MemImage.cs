using System;
using System.Collections.Generic;
using System.Linq;
using UniversalConnect.Utility.CRC;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.Memory
{
    /// <summary>
    /// Class to represent a memory image containing multiple memory records
    /// </summary>
    public class MemImage
    {
        /// <summary>
        /// Target record size used by compactImage; also the size at which a merged record is
        /// closed.
        /// </summary>
        public const ushort DEFAULT_RECORD_SIZE = 32;

        private uint numberOfBytes;
        private uint _crc32;

        private Parameters.ConverterModels Model;

        private bool _crc32Valid;

        /// <summary>
        /// Records are expected in ascending address order. Merging and range checks rely on it.
        /// </summary>
        protected List<MemRecord> _list;

        /// <summary>
        /// Create an empty image
        /// </summary>
        public MemImage()
        {
            _list = new List<MemRecord>();
            init();
        }//Constructor
        //----------------------------------------------------------

        /// <summary>
        /// Create an image using a list
        /// </summary>
        /// <param name="list"></param>
        public MemImage(List<MemRecord> list)
        {
            _list = new List<MemRecord>(list.Count);
            _list.AddRange(list);
            init();
        } //Constructor
        //----------------------------------------------------------

        /// <summary>
        /// Create a new image using an existing image
        /// </summary>
        /// <param name="img"></param>
        public MemImage(MemImage img)
        {
            // New list but the same MemRecord objects, so edits to record data are seen by both
            // images.
            _list = new List<MemRecord>(img._list);
            init();
        }//Constructor
        //----------------------------------------------------------

        /// <summary>
        /// Add a record to the image
        /// </summary>
        /// <param name="rec"></param>
        public void Add(MemRecord rec)
        {
            _list.Add(rec);
            _crc32Valid = false;
        }
        //-------------------------------------------------------------------

        /// <summary>
        /// Add a list of records to the existing list
        /// </summary>
        /// <param name="recList"></param>
        public void AddRange(List<MemRecord> recList)
        {
            _list.AddRange(recList);
            _crc32Valid = false;
        }
        //-------------------------------------------------------------------

        /// <summary>
        /// Enable using the foreach statement to enumerate grouped elements
        /// e.g. foreach(MemRecord record in image) {/*do sonething*/}
        /// </summary>
        /// <returns></returns>
        public List<MemRecord>.Enumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }//GetEnumerator
         //----------------------------------------------------------

        public void compactImage(ushort recordSize = DEFAULT_RECORD_SIZE)
        {
            // Records are copied, so the records in the source list are never changed by merging.
            List<MemRecord> tmpList = new List<MemRecord>();

            bool newRec = true;
            int newIdx = -1;

            foreach (var Rec in _list.ToList())
            {
                if (newRec) //Start from scratch
                {
                    tmpList.Add(new MemRecord(Rec));
                    newIdx++;
                    newRec = false;
                } //if(newRec) //Start from scratch
                else if ((tmpList[newIdx].address + tmpList[newIdx].length) != Rec.address) //New record
                {
                    tmpList.Add(new MemRecord(Rec));
                    newIdx++;
                } //else if((tmpList[newIdx].address + tmpList[newIdx].length) != Rec.address) //New record
                else if ((Rec.length + tmpList[newIdx].length) <= recordSize) //Space enough for data in this record
                    tmpList[newIdx].data.AddRange(Rec.data);// Join this record with the other one
                else //One more record needed
                {
                    // Join this record with the other one until the record is full
                    int len = Math.Max(0, recordSize - tmpList[newIdx].length);
                    tmpList[newIdx].data.AddRange(Rec.data.GetRange(0, len));

                    // Create a new record and store the remaining data
                    MemRecord tmp = new MemRecord();

                    tmp.address = Rec.address + (uint)len;
                    tmp.data.AddRange(Rec.data.GetRange(len, Rec.data.Count - len));
                    tmpList.Add(tmp);
                    newIdx++;
                } //else

                // Compared with DEFAULT_RECORD_SIZE, not recordSize, so other sizes close records
                // only on gaps or overflow.
                if (tmpList[newIdx].length == DEFAULT_RECORD_SIZE) newRec = true;
            } //foreach (MemRecord Rec in _list) //Join Records

            _list.Clear();
            _list.AddRange(tmpList);
            _list.TrimExcess();

        } //compactImage

        //----------------------------------------------------------
        public uint length
        {
            get
            {
                // Cached after the first read and not reset by Add or compaction, so later changes
                // are not reflected. An empty image recounts on each call.
                if (numberOfBytes == 0)
                {
                    foreach (MemRecord Rec in _list.ToList())
                        numberOfBytes += (uint)Rec.length;
                }//if numberOfBytes == 0

                return numberOfBytes;
            }//get

            private set
            {
                numberOfBytes = value;
            }//set

        }//length


        public uint crc32
        {
            get
            {
                // Lazily computed with the last used model, which defaults to the enum's default
                // value.
                if (!_crc32Valid) crc32Calc(Model);
                return _crc32;
            }

            protected set
            {
                _crc32 = value;
                _crc32Valid = true;
            }
        }//crc32

        /// <summary>
        /// Covers every data byte of all records joined in list order; addresses and gaps are
        /// ignored.
        /// </summary>
        public uint crc32Calc(Parameters.ConverterModels _model)
        {
            List<byte> crcData = new List<byte>();
            foreach (MemRecord Rec in _list.ToList())
            {
                crcData.AddRange(Rec.data); //Join all records
            } //foreach (MemRecord Rec in _list.ToList())

            //Calculate CRC
            Model = _model;

            // Models not listed below keep the MC406 parameters.
            CRCengine.CRCCode _prm = CRCengine.CRCCode.CRC32_mc406;

            if(Model == Parameters.ConverterModels.MC406)
            {
                _prm = CRCengine.CRCCode.CRC32_mc406;
            }
            else if(Model == Parameters.ConverterModels.BT_RS485)
            {
                _prm = CRCengine.CRCCode.CRC32_mc406_BT_RS485;

            }
            else if(Model == Parameters.ConverterModels.MC7000)
            {
                _prm = CRCengine.CRCCode.CRC32_mut7000;
            }
            else if(Model == Parameters.ConverterModels.MC808)
            {
                _prm = CRCengine.CRCCode.CRC32_mc808;
            }

            CRCengine crcCalc = new CRCengine(_prm);
            _crc32 = (uint)crcCalc.crctable(crcData.ToArray());

            _crc32Valid = true;

            return _crc32;
        }//crc32Calc

        //----------------------------------------------------------
        private void init()
        {
            numberOfBytes = 0;
            _crc32Valid = false;
        }//init
    }//MemImage
}
