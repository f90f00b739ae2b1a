using System.Collections.Generic;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Reads the variables of BundleSet in one exchange (0x16, answer 0x17): header Address is BundleId,
/// the payload a (UInt32 ID, UInt16 size) per variable, the answer their values one after another.
/// </summary>
public class ReadVarBundle : OneFrameCommand
{
    public ReadVarBundle() : base(CommandsInterpreter.CommandsID.ReadVarBundle, 0x16, null) { }

    public override string ToString() => "Read Variables Bundle";

    public uint BundleId { get; set; }

    /// <summary>
    /// The variables by Name, read in the order they were added.
    /// </summary>
    public Dictionary<string, ITargetVariable> BundleSet { get; } = new Dictionary<string, ITargetVariable>();

    protected override uint Address => BundleId;

    protected override List<byte> Payload()
    {
        List<byte> p = new List<byte>();
        foreach (ITargetVariable v in BundleSet.Values)
        {
            p.AddRange(LEconverter.toLEArray(IdOf(v)));
            p.AddRange(LEconverter.toLEArray((ushort)v.Size));
        }
        return p;
    }

    protected override CommandResult Decode(List<byte> answer)
    {
        foreach (ITargetVariable v in BundleSet.Values)
        {
            CommandResult r = v.Extract(answer);
            if (r.Outcome != CommandResultOutcomes.CommandSuccess) return r;
        }
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }
}
