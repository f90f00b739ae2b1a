using System.Collections.Generic;
using UniversalConnect.Memory;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Announces the firmware FirmwareDownload will send (0x38; answer 0x39). Payload: version,
/// revision, day, month, year, board id, hardware mask (UInt16), CRC32 and length (UInt32).
/// The converter refuses an image for another board ("Board Id doesn't match").
/// </summary>
public class FirmwareUpdate : OneFrameCommand
{
    public FirmwareUpdate(commPortHandler handler) : base(CommandsInterpreter.CommandsID.FirmwareUpdate, 0x38, handler) { }

    public override string ToString() => "Firmware Update";

    public FwImage fwImage { get; set; }

    protected override List<byte> Payload()
    {
        FirmwareInfo i = fwImage.firmwareInfo;
        List<byte> p = new List<byte> { i.version, i.revision, i.day, i.month, i.year, i.boardId };
        p.AddRange(LEconverter.toLEArray(i.hwVersionMask));
        p.AddRange(LEconverter.toLEArray(i.crc32));
        p.AddRange(LEconverter.toLEArray(fwImage.length));
        return p;
    }
}
