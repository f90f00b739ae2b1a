using System.Collections.Generic;
using UniversalConnect.CommunicationFrames;
using UniversalConnect.Memory;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Sends Image after FirmwareUpdate (0x3A; answer 0x3B): one frame per record, header Address the
/// record's address, payload its bytes; then one without payload, Address the image length, on
/// which the converter checks the image it stored against its CRC (refused: "CRC error").
/// </summary>
public class FirmwareDownload : OneFrameCommand
{
    int next;

    public FirmwareDownload(commPortHandler handler) : base(CommandsInterpreter.CommandsID.FirmwareDownload, 0x3A, handler) { }

    public override string ToString() => "Firmware Download";

    public FwImage Image { get; set; }

    protected override void reset()
    {
        base.reset();
        next = 0;
    }

    protected override ICommunicationFrame CommandFrame()
    {
        List<MemRecord> records = new List<MemRecord>();
        foreach (MemRecord r in Image) records.Add(r);
        int i = next++;
        if (i > records.Count) return null;
        return i < records.Count ? Frame(records[i].address, records[i].data) : Frame(Image.length, new List<byte>());
    }
}
