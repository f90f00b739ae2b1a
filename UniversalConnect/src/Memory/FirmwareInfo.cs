/*
 * Holds one firmware descriptor: version, revision, a day, month and year, a board id, a 16-bit
 * hardware version mask and a CRC-32 value. A copy constructor copies all eight fields.
 */
namespace UniversalConnect.Memory
{
    public class FirmwareInfo
    {
        /// <summary>
        /// Starts every field at the all-ones maximum of its type (255, 65535, 4294967295) instead
        /// of zero.
        /// </summary>
        public FirmwareInfo()
        {
            version = 255;
            revision = 255;
            day = 255;
            month = 255;
            year = 255;
            boardId = 255;
            hwVersionMask = 65535;
            crc32 = 4294967295;
        }
        public FirmwareInfo(FirmwareInfo rhs)
        {
            version = rhs.version;
            revision = rhs.revision;
            day = rhs.day;
            month = rhs.month;
            year = rhs.year;
            boardId = rhs.boardId;
            hwVersionMask = rhs.hwVersionMask;
            crc32 = rhs.crc32;
        }

        public byte version { get; set; }
        public byte revision { get; set; }
        public byte day { get; set; }
        public byte month { get; set; }
        public byte year { get; set; }

        public byte boardId { get; set; }

        public ushort hwVersionMask { get; set; }

        public uint crc32 { get; set; }
    }
}
