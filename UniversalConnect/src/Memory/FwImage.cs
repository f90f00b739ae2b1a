/*
 * Wraps a memory image of firmware records and prepares it for one converter model. The
 * constructor picks an address layout and can zero the board id. It then checks the start and end
 * addresses, merges contiguous records, drops records in the interrupt vector range and makes sure
 * the last four bytes hold a CRC-32. Every helper shares the active layout fields, the record list
 * inherited from MemImage and the inherited crc32, so they depend on the constructor's call order.
 * fillInfo reads version, revision, date, board id and hardware mask into a cached FirmwareInfo,
 * which SetDate refreshes after patching the date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UniversalConnect.Utility.Endianness;
using UniversalConnect.Utility.CRC;

namespace UniversalConnect.Memory
{
    /// <summary>
    /// Class to represent inernal images of firmware, bootloader and recover.
    /// Used to provide utility functions specific for fw, bl and recover.
    /// </summary>
    public class FwImage : MemImage
    {
        /// <summary>
        /// First and last records as seen by checkRange, before compaction and vector removal
        /// replace the list.
        /// </summary>
        private MemRecord first;
        private MemRecord last;

        /// <summary>
        /// Default (MC406) layout: the firmware starts at 0xd000 and its info bytes are consecutive
        /// from 0xd080.
        /// </summary>
        private const uint FW_LEN_ADDRESS = 0xd088;
        private const uint FW_VER_ADDRESS = 0xd080;
        private const uint FW_REV_ADDRESS = 0xd081;
        private const uint FW_DAY_ADDRESS = 0xd082;
        private const uint FW_MONTH_ADDRESS = 0xd083;
        private const uint FW_YEAR_ADDRESS = 0xd084;
        private const uint FW_BRDID_ADDRESS = 0xd085;
        private const uint FW_HWMASK_ADDRESS = 0xd086;
        private const uint START_ADDRESS = 0xd000;
        private const uint MAX_LENGTH = 0x28000;
        private const uint LAST_ADDRESS = 0x35000;
        private const uint INT_VECT_START = 0xfe00;
        private const uint INT_VECT_STOP = 0xffff;

        // fw image address for new irs with cpu i7565
        private const uint FW_LEN_ADDRESS_MC406_BT_RS485 = 0x5078;
        private const uint FW_VER_ADDRESS_MC406_BT_RS485 = 0x5070;
        private const uint FW_REV_ADDRESS_MC406_BT_RS485 = 0x5071;
        private const uint FW_DAY_ADDRESS_MC406_BT_RS485 = 0x5072;
        private const uint FW_MONTH_ADDRESS_MC406_BT_RS485 = 0x5073;
        private const uint FW_YEAR_ADDRESS_MC406_BT_RS485 = 0x5074;
        private const uint FW_BRDID_ADDRESS_MC406_BT_RS485 = 0x5075;
        private const uint FW_HWMASK_ADDRESS_MC406_BT_RS485 = 0x5076;
        private const uint START_ADDRESS_MC406_BT_RS485 = 0x5000;
        private const uint MAX_LENGTH_MC406_BT_RS485 = 0xdd00; // Max IRS fw length 56576 bytes 
        private const uint LAST_ADDRESS_MC406_BT_RS485 = 0x13004;
        private const uint INT_VECT_START_MC406_BT_RS485 = 0xfe00;
        private const uint INT_VECT_STOP_MC406_BT_RS485 = 0xffff;

        /// <summary>
        /// Active layout, preset to the default addresses; the constructor switches these to the
        /// BT_RS485 set when that model is given.
        /// </summary>
        private uint fw_len_address = FW_LEN_ADDRESS;
        private uint fw_ver_address = FW_VER_ADDRESS;
        private uint fw_rev_address = FW_REV_ADDRESS;
        private uint fw_day_address = FW_DAY_ADDRESS;
        private uint fw_month_address = FW_MONTH_ADDRESS;
        private uint fw_year_address = FW_YEAR_ADDRESS;
        private uint fw_brdid_address = FW_BRDID_ADDRESS;
        private uint fw_hwmask_address = FW_HWMASK_ADDRESS;
        private uint start_address = START_ADDRESS;
        private uint max_length = MAX_LENGTH;
        private uint last_address = LAST_ADDRESS;
        private uint int_vect_start = INT_VECT_START;
        private uint int_vect_stop = INT_VECT_STOP;

        private bool _isValidFw;
        private Parameters.ConverterModels Model;

        /// <summary>
        /// Cache filled by fillInfo; the getters below fill it on demand when it is null.
        /// </summary>
        private FirmwareInfo fwInfo;
        /// <summary>
        /// When set, the constructor writes board id 0 and always rebuilds the CRC, because the old
        /// checksum no longer matches the changed byte.
        /// </summary>
        private bool ChangeID = false;

        /// <summary>
        /// Create an empty internal image of a firmware
        /// </summary>
        public FwImage() : base()
        {
            this._isValidFw = true;
        }

        /// <summary>
        /// Convert a list of records in an internal image of a firmware
        /// </summary>
        /// <param name="val"></param>
        public FwImage(MemImage val, bool dontAddCrc32 = false, Parameters.ConverterModels _model = Parameters.ConverterModels.MC406, bool _changeId = false)
            : base(val)
        {
            // Only BT_RS485 gets its own address layout. Every other model keeps the default
            // addresses and differs only in the CRC variant that crc32Calc picks.
            Model = _model;
            _isValidFw = true;
            ChangeID = _changeId;

            fw_len_address = FW_LEN_ADDRESS;
            fw_ver_address = FW_VER_ADDRESS;
            fw_rev_address = FW_REV_ADDRESS;
            fw_day_address = FW_DAY_ADDRESS;
            fw_month_address = FW_MONTH_ADDRESS;
            fw_year_address = FW_YEAR_ADDRESS;
            fw_brdid_address = FW_BRDID_ADDRESS;
            fw_hwmask_address = FW_HWMASK_ADDRESS;
            start_address = START_ADDRESS;
            max_length = MAX_LENGTH;
            last_address = LAST_ADDRESS;
            int_vect_start = INT_VECT_START;
            int_vect_stop = INT_VECT_STOP;

            if (Model == Parameters.ConverterModels.BT_RS485)
            {
                //Convert connection type (MC406 -> BT RS485)
                fw_len_address = FW_LEN_ADDRESS_MC406_BT_RS485;
                fw_ver_address = FW_VER_ADDRESS_MC406_BT_RS485;
                fw_rev_address = FW_REV_ADDRESS_MC406_BT_RS485;
                fw_day_address = FW_DAY_ADDRESS_MC406_BT_RS485;
                fw_month_address = FW_MONTH_ADDRESS_MC406_BT_RS485;
                fw_year_address = FW_YEAR_ADDRESS_MC406_BT_RS485;
                fw_brdid_address = FW_BRDID_ADDRESS_MC406_BT_RS485;
                fw_hwmask_address = FW_HWMASK_ADDRESS_MC406_BT_RS485;
                start_address = START_ADDRESS_MC406_BT_RS485;
                max_length = MAX_LENGTH_MC406_BT_RS485;
                last_address = LAST_ADDRESS_MC406_BT_RS485;
                int_vect_start = INT_VECT_START_MC406_BT_RS485;
                int_vect_stop = INT_VECT_STOP_MC406_BT_RS485;
                //Convert connection type (MC406 -> BT RS485)
            }

            // Runs before compactImage, while _list still holds the same MemRecord objects as the
            // source image, so the byte is written into those shared records too.
            if (ChangeID) ChangeBoardID(0);
            //Change BoardID

            checkRange();
            compactImage();
            removeIntVectSection();

            // Example: if the last record ends in FF FF FF FF, no CRC is present, so those four
            // bytes are stripped and the CRC of everything before them is appended little-endian.
            // With ChangeID, whatever four bytes end the image are replaced the same way.
            if ((!crc32IsPresent() && !dontAddCrc32) || ChangeID)
            {
                removeCrc32PlaceHolder();
                addCrc32();
            } //if(!crc32Alredytpresentnt && !dontAddCrc32)
            fillInfo();
        } //Construtor
        //-------------------------------------------------------------------

        /// <summary>
        /// Validity of the firmware
        /// </summary>
        public bool valid { get { return _isValidFw; } }

        /// <summary>
        /// firmware revision in a string
        /// </summary>
        public string fwRevString
        {
            get
            {
                if (fwInfo == null) fillInfo();
                // Two-digit hex per byte, e.g. version 0x01 and revision 0x0A give "01.0A".
                return fwInfo.version.ToString("X2") + "." + fwInfo.revision.ToString("X2");
            }
        }

        /// <summary>
        /// all relevant information of the firmware
        /// </summary>
        public FirmwareInfo firmwareInfo
        {
            get
            {
                if (fwInfo == null) fillInfo();
                // Returns a new FirmwareInfo built from the cache rather than the cached object
                // itself.
                return new FirmwareInfo(fwInfo);
            }
        }
        //-------------------------------------------------------------------

        public void SetDate(System.DateTime date)
        {
            MemRecord rec = _list.FindLast(data => data.address <= fw_day_address);
            // Day, month and year must sit in one record, so the record must reach past the year
            // address before the three bytes are indexed.
            if ((rec.address + rec.length) > fw_year_address)
            {
                UInt32 idx = fw_day_address - rec.address;
                rec.data[(int)(idx++)] = (byte)date.Day;
                rec.data[(int)(idx++)] = (byte)date.Month;
                // Only the year minus 2000 is stored; the byte cast keeps the low eight bits.
                rec.data[(int)(idx)] = (byte)(date.Year - 2000);
                // Assumes the image already ends with four CRC bytes: they are dropped and a CRC
                // over the patched data is appended, then the info cache is rebuilt.
                removeCrc32PlaceHolder();
                addCrc32();
                fillInfo();
            }
            else
                throw new IndexOutOfRangeException("Fix this!");

        } //SetDate

        /// <summary>
        /// Needs at least one record, since First throws on an empty list. The firmware is marked
        /// invalid if it does not begin exactly at start_address or ends past last_address.
        /// </summary>
        protected void checkRange()
        {
            first = _list.First();
            last = _list.Last();

            //Valid flag
            if (first.address != start_address) _isValidFw = false;
            if ((last.address + last.length) > last_address) _isValidFw = false;

        } //checkRange

        /// <summary>
        /// Relies on records being sorted by address. Example: records at 0xfde0, 0xfe00, 0xffe0
        /// and 0x10000 give startPos 1 and stopPos 3, so two records are removed. A record starting
        /// before 0xfe00 is kept even if it runs into the range.
        /// </summary>
        protected void removeIntVectSection()
        {
            // find start index for interrupt vector section
            int startPos = this._list.FindIndex(data => data.address >= int_vect_start);
            if (startPos < 0) return;

            // find number of items before the vector default range (0xffff)
            int stopPos = this._list.FindIndex(data => data.address > int_vect_stop);
            if (stopPos < 0) stopPos = this._list.Count;
            stopPos -= startPos;

            // remove the records
            this._list.RemoveRange(startPos, stopPos);
        } //removeIntVectSection

        /// <summary>
        /// The last record must have at least four bytes. The value read is stored through the
        /// crc32 setter, so with dontAddCrc32 and an all-FF tail the reported CRC is 0xFFFFFFFF.
        /// </summary>
        protected bool crc32IsPresent()
        {
            // check if the last 4 bytes of the firmware image are FFh in order to leave space for CRC
            int lastListIdx = _list.Last().data.Count;

            byte[] crcAddr = new byte[4];
            _list.Last().data.CopyTo(lastListIdx - 4, crcAddr, 0, 4);

            crc32 = crcAddr.LEArrayToUInt32(0);

            if (crcAddr.Any(b => b != 0xff)) return true;
            else return false;
        }

        protected void removeCrc32PlaceHolder()
        {
            // remove last 4 bytes of the firmware image to leave space for CRC
            int lastListIdx = _list.Last().data.Count;
            // Shortens the last record by four bytes, whether they are a placeholder or an old
            // CRC.
            _list.Last().data.RemoveRange(lastListIdx - 4, 4);
        }

        /// <summary>
        /// Sums every record length and overwrites the four bytes at fw_len_address with it in
        /// little-endian order. Those four bytes must lie in the one record found.
        /// </summary>
        protected void addLength()
        {
            // Calculate the length of the whole firmware
            uint total_len = 0;
            foreach (MemRecord rec in _list)
            {
                total_len += (uint)rec.length;
            }

            // Add the length to the firmware code
            MemRecord lenRec = _list.FindLast(data => data.address <= fw_len_address);
            UInt32 lenIdx = fw_len_address - lenRec.address;
            byte[] len = total_len.toLEArray();
            lenRec.data.RemoveRange((int)lenIdx, 4);
            lenRec.data.InsertRange((int)lenIdx, len);
        } //addLength

        /// <summary>
        /// The CRC covers every record's data in list order, so the placeholder must be removed
        /// first or it would be included.
        /// </summary>
        protected void addCrc32()
        {
            // Calculate CRC and add it to the firmware image
            crc32Calc(Model);
            byte[] tmpCrc = crc32.toLEArray();
            _list.Last().data.AddRange(tmpCrc);
        }

        private void ChangeBoardID(byte _newID)
        {
            //BoardID
            MemRecord verRec = _list.FindLast(data => data.address <= fw_brdid_address);

            // Offset is taken from the start of the record that holds the board id.
            UInt32 brdIdIdx = fw_brdid_address - verRec.address;
            // No bound check: the board id address must fall inside the record found.
            verRec.data[(int)brdIdIdx] = _newID;
        }
        //-----------------------------

        protected void fillInfo()
        {
            // Walks the info fields in address order, moving the offset by each address gap. It
            // looks the record up again only when the new offset is greater than the current
            // record's length. For a contiguous default image compacted from 0xd000, all fields
            // sit in the record at 0xd080 at offsets 0 to 7.
            fwInfo = new FirmwareInfo();

            // Find record containing fw version
            MemRecord verRec = _list.FindLast(data => data.address <= fw_ver_address);

            UInt32 verIdx = fw_ver_address - verRec.address;
            fwInfo.version = verRec.data[(int)verIdx];

            verIdx += (fw_rev_address - fw_ver_address);
            if (verIdx > verRec.length)
            {
                verRec = _list.FindLast(data => data.address <= fw_rev_address);
                verIdx = fw_rev_address - verRec.address;
            }
            fwInfo.revision = verRec.data[(int)verIdx];

            verIdx += (fw_day_address - fw_rev_address);
            if (verIdx > verRec.length)
            {
                verRec = _list.FindLast(data => data.address <= fw_day_address);
                verIdx = fw_day_address - verRec.address;
            }
            fwInfo.day = verRec.data[(int)verIdx];

            verIdx += (fw_month_address - fw_day_address);
            if (verIdx > verRec.length)
            {
                verRec = _list.FindLast(data => data.address <= fw_month_address);
                verIdx = fw_month_address - verRec.address;
            }
            fwInfo.month = verRec.data[(int)verIdx];

            verIdx += (fw_year_address - fw_month_address);
            if (verIdx > verRec.length)
            {
                verRec = _list.FindLast(data => data.address <= fw_year_address);
                verIdx = fw_year_address - verRec.address;
            }
            fwInfo.year = verRec.data[(int)verIdx];

            verIdx += (fw_brdid_address - fw_year_address);
            if (verIdx > verRec.length)
            {
                verRec = _list.FindLast(data => data.address <= fw_brdid_address);
                verIdx = fw_brdid_address - verRec.address;
            }
            fwInfo.boardId = verRec.data[(int)verIdx];

            byte[] verBytes = new byte[2];
            verIdx += (fw_hwmask_address - fw_brdid_address);
            if (verIdx > verRec.length)
            {
                verRec = _list.FindLast(data => data.address <= fw_hwmask_address);
                verIdx = fw_hwmask_address - verRec.address;
            }
            // The hardware mask is two little-endian bytes at fw_hwmask_address and the next
            // address.
            verBytes[0] = verRec.data[(int)verIdx];

            if (++verIdx > verRec.length)
            {
                verRec = _list.FindLast(data => data.address <= (fw_hwmask_address + 1));
                verIdx = fw_hwmask_address + 1 - verRec.address;
            }
            verBytes[1] = verRec.data[(int)verIdx];

            fwInfo.hwVersionMask = verBytes.LEArrayToUInt16(0);
            // Reading crc32 recomputes it if the cached value was marked stale.
            fwInfo.crc32 = crc32;
        } //fillInfo
    } //FwImage
}
