using System.Collections.Generic;
using UniversalConnect.CommunicationFrames;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// A std command of one request (header Address and a payload) and one answer, whose type is the
/// request's plus one. A device that refuses the request answers RefusedFrameType, with the reason
/// as ASCII text in the payload.
/// </summary>
public abstract class OneFrameCommand : StdCommand
{
    public const byte RefusedFrameType = 0x7F;
    protected readonly byte commandFrameType, answerFrameType;
    protected bool completed;

    protected OneFrameCommand(CommandsInterpreter.CommandsID id, byte command, commPortHandler handler) : base(handler)
    {
        commandFrameType = command;
        answerFrameType = (byte)(command + 1);
        CommandsInterpreter.AddNewFrame(new CommandsInterpreter.FrameDecoded
        {
            ID = id,
            Command = commandFrameType,
            CommandDescription = "0x" + commandFrameType.ToString("X2") + ": " + ToString() + "\r\n",
            Answer = answerFrameType,
            AnswerDesrciption = "0x" + answerFrameType.ToString("X2") + ": " + ToString() + " Answer\r\n",
            Error1 = RefusedFrameType,
            Error1Description = "0x" + RefusedFrameType.ToString("X2") + ": Command refused by target\r\n",
        });
    }

    protected virtual uint Address => 0;

    protected virtual List<byte> Payload() => new List<byte>();

    /// <summary>
    /// Takes the answer payload; the default accepts any.
    /// </summary>
    protected virtual CommandResult Decode(List<byte> answer) => new CommandResult(CommandResultOutcomes.CommandSuccess);

    protected override void reset()
    {
        completed = false;
    }

    protected override ICommunicationFrame CommandFrame()
    {
        if (completed) return null;
        completed = true;
        return Frame(Address, Payload());
    }

    protected StdCommunicationFrame Frame(uint address, List<byte> data)
    {
        StdPayload p = new StdPayload();
        p.Append(data);
        return new StdCommunicationFrame(new StdHeader { FrameType = commandFrameType, Address = address, PayloadLength = p.Size }, p);
    }

    protected override CommandResult processAnswer(StdHeader head, StdPayload payload)
    {
        if (head.FrameType == RefusedFrameType)
        {
            string reason = System.Text.Encoding.ASCII.GetString(payload.ToList().ToArray());
            return new CommandResult(CommandResultOutcomes.CommandFailed, "Command refused by target" + (reason.Length > 0 ? ": " + reason : ""));
        }
        if (head.FrameType != answerFrameType)
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "Wrong Answer Frame Type");
        return Decode(payload.ToList());
    }

    /// <summary>
    /// The ID a variable travels under: its own ID, or for a RAM variable the number of its address.
    /// </summary>
    public static uint IdOf(ITargetVariable v) => v switch
    {
        IEEPROMvariable e => e.ID,
        IGSMvariable g => g.ID,
        IRAMvariable r => (uint)r.Address,
        _ => throw new ArgumentException(v?.Name + " has no device ID"),
    };
}

/// <summary>
/// Reads Variable: header Address is its ID, the payload the UInt16 size asked for (0: as stored);
/// the answer is its value.
/// </summary>
public abstract class ReadVariableCommand : OneFrameCommand
{
    protected ReadVariableCommand(CommandsInterpreter.CommandsID id, byte command, commPortHandler handler) : base(id, command, handler) { }

    public ITargetVariable Variable { get; set; }

    protected override uint Address => IdOf(Variable);

    protected override List<byte> Payload() => new List<byte>(LEconverter.toLEArray((ushort)Variable.Size));

    protected override CommandResult Decode(List<byte> answer) => Variable.Extract(answer);
}

/// <summary>
/// Writes Variable: header Address is its ID, the payload its value.
/// </summary>
public abstract class WriteVariableCommand : OneFrameCommand
{
    protected WriteVariableCommand(CommandsInterpreter.CommandsID id, byte command, commPortHandler handler) : base(id, command, handler) { }

    public ITargetWritable Variable { get; set; }

    protected override uint Address => IdOf(Variable);

    protected override List<byte> Payload() => Variable.ToList();
}
