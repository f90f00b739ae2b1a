/*
 * Builds a 256-entry table for one of four CRC-32 parameter sets, chosen by code, then folds a
 * byte array through it one byte at a time.
 */
namespace UniversalConnect.Utility.CRC;

/// <summary>
/// Table-driven CRC-32; each code names the parameter set a converter family checks its firmware
/// with.
/// </summary>
public class CRCengine
{
    public enum CRCCode
    {
        CRC32_mc406,
        CRC32_mc406_BT_RS485,
        CRC32_mut7000,
        CRC32_mc808,
    }

    private readonly uint[] table = new uint[256];
    private readonly uint init, xorOut;
    private readonly bool reflected;

    public CRCengine(CRCCode code)
    {
        uint poly = 0x04C11DB7;
        (init, xorOut, reflected) = code switch
        {
            CRCCode.CRC32_mc406_BT_RS485 => (0xFFFFFFFFu, 0u, false),         // CRC-32/MPEG-2
            CRCCode.CRC32_mut7000 => (0xFFFFFFFFu, 0xFFFFFFFFu, false),       // CRC-32/BZIP2
            CRCCode.CRC32_mc808 => (0u, 0xFFFFFFFFu, false),                  // CRC-32/POSIX
            _ => (0xFFFFFFFFu, 0xFFFFFFFFu, true),                            // CRC-32 (ISO-HDLC)
        };
        for (uint i = 0; i < 256; i++)
        {
            // Reflected tables put the index in the low bits, shift right and use the bit-reversed
            // polynomial 0xEDB88320; the others put it in the top byte and shift left.
            uint c = reflected ? i : i << 24;
            for (int j = 0; j < 8; j++)
                c = reflected ? ((c & 1) != 0 ? (c >> 1) ^ 0xEDB88320 : c >> 1)
                              : ((c & 0x80000000) != 0 ? (c << 1) ^ poly : c << 1);
            table[i] = c;
        }
    }

    public ulong crctable(byte[] data)
    {
        // Empty data returns init ^ xorOut: 0 for the default set, 0xFFFFFFFF for MPEG-2.
        uint crc = init;
        foreach (byte b in data)
            crc = reflected ? (crc >> 8) ^ table[(crc ^ b) & 0xFF] : (crc << 8) ^ table[((crc >> 24) ^ b) & 0xFF];
        // The 32-bit result is widened to ulong, so its upper half is always zero.
        return crc ^ xorOut;
    }
}
