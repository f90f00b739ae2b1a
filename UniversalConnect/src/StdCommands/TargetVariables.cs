/*
 * Models converter values and their byte form on the wire. TargetVariable<T> picks data type,
 * width, encoding and decoding from T or its value, and raises PropertyChanged for Value on each
 * set and read. Extract takes a variable's bytes from the front of a shared buffer and removes
 * them, so several variables can be decoded in turn from one answer. String and Data change the
 * length rules, Enum limits assignment to Options, and the Writable classes only add the
 * ITargetWritable marker that write commands require.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using UniversalConnect.CommunicationFrames;
using UniversalConnect.Utility.Endianness;

namespace UniversalConnect.StdCommands;

/// <summary>
/// Enum, String and Data are reported only by the overriding classes below; the generic base yields
/// a numeric kind.
/// </summary>
public enum TargetDataType
{
    UInt8,
    UInt16,
    Int16,
    UInt32,
    Int32,
    Float,
    Double,
    String,
    Data,
    Enum,
}

/// <summary>
/// A value held by the converter. On the wire numbers are little-endian and as wide as their type;
/// a String or Data of Size 0 has a variable length (a string then ends with a zero byte).
/// </summary>
public interface ITargetVariable : IFrameable
{
    string Name { get; }
    string Description { get; }
    TargetDataType DataType { get; }
    string ValAsString { get; }
}

public interface ITargetWritable : ITargetVariable
{
}

/// <summary>
/// Carries the ID that OneFrameCommand.IdOf puts in the header Address; none of these three
/// interfaces extends ITargetVariable, so IdOf tests the object itself.
/// </summary>
public interface IEEPROMvariable
{
    uint ID { get; }
    EEPROMAddresses Address { get; }
}

public interface IGSMvariable
{
    uint ID { get; }
    GSMAddresses Address { get; }
}

public interface IRAMvariable
{
    RAMAddresses Address { get; }
}

public abstract class TargetVariable<T> : ITargetVariable, INotifyPropertyChanged
{
    /// <summary>Raised for Value each time a value is set or read from the device.</summary>
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnValueChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));

    protected T _value;

    /// <summary>
    /// Leaves _value at default(T): 0 for numbers, null for reference types until String and Data
    /// set their own.
    /// </summary>
    protected TargetVariable() { }
    protected TargetVariable(T val) { _value = val; }

    public virtual T Value { get => _value; set { _value = value; OnValueChanged(); } }

    public virtual string Name => GetType().Name;
    public virtual string Description => ToString();

    /// <summary>
    /// Matched on default(T), which is null for reference types, so an unlisted T such as string
    /// falls to Double unless a subclass overrides it, as String and Data do.
    /// </summary>
    public virtual TargetDataType DataType => default(T) switch
    {
        byte => TargetDataType.UInt8,
        ushort => TargetDataType.UInt16,
        short => TargetDataType.Int16,
        uint => TargetDataType.UInt32,
        int => TargetDataType.Int32,
        float => TargetDataType.Float,
        _ => TargetDataType.Double,
    };

    /// <summary>
    /// Width of the encoded value, e.g. 2 for UInt16 and 8 for double; read commands send it as the
    /// size asked for.
    /// </summary>
    public virtual int Size => ToList().Count;

    public virtual string ValAsString => Convert.ToString(_value);

    /// <summary>
    /// Numbers go out little-endian at their own width, so 1000 as UInt16 becomes E8 03; any other
    /// value is converted to double.
    /// </summary>
    public virtual List<byte> ToList() => new List<byte>(_value switch
    {
        byte b => new[] { b },
        ushort u => LEconverter.toLEArray(u),
        short s => LEconverter.toLEArray(s),
        uint u => LEconverter.toLEArray(u),
        int i => LEconverter.toLEArray(i),
        float f => LEconverter.toLEArray(f),
        _ => LEconverter.toLEArray(Convert.ToDouble(_value)),
    });

    /// <summary>
    /// Takes this variable's bytes from the front of buff and removes them.
    /// </summary>
    public CommandResult Extract(List<byte> buff)
    {
        // The length check fails before anything is removed, so the buffer is left as it was when
        // too few bytes remain.
        int n = ExtractLength(buff);
        if (buff.Count < n)
            return new CommandResult(CommandResultOutcomes.CommunicationFails, "Not enough data for " + Name);
        // Sets _value directly, so the Enum Options check does not apply to values read from the
        // device.
        _value = Decode(buff.GetRange(0, n).ToArray());
        buff.RemoveRange(0, n);
        OnValueChanged();
        return new CommandResult(CommandResultOutcomes.CommandSuccess);
    }

    protected virtual int ExtractLength(List<byte> buff) => Size;

    /// <summary>
    /// Mirrors ToList: the arm is chosen by T and boxed, so the cast back to T is written once.
    /// </summary>
    protected virtual T Decode(byte[] b) => (T)(default(T) switch
    {
        byte => b[0],
        ushort => LEconverter.LEArrayToUInt16(b),
        short => LEconverter.LEArrayToInt16(b),
        uint => LEconverter.LEArrayToUInt32(b),
        int => LEconverter.LEArrayToInt32(b),
        float => LEconverter.LEArrayToSingle(b),
        _ => (object)LEconverter.LEArrayToDouble(b),
    });
}

public class ByteTargetVariable : TargetVariable<byte>
{
    public ByteTargetVariable() { }
    public ByteTargetVariable(byte val) : base(val) { }
}

public class UInt16TargetVariable : TargetVariable<ushort>
{
    public UInt16TargetVariable() { }
    public UInt16TargetVariable(ushort val) : base(val) { }
}

public class UInt32TargetVariable : TargetVariable<uint>
{
    public UInt32TargetVariable() { }
    public UInt32TargetVariable(uint val) : base(val) { }
}

public class FloatTargetVariable : TargetVariable<float>
{
    public FloatTargetVariable() { }
    public FloatTargetVariable(float val) : base(val) { }
}

public class DoubleTargetVariable : TargetVariable<double>
{
    public DoubleTargetVariable() { }
    public DoubleTargetVariable(double val) : base(val) { }
}

/// <summary>
/// One byte whose meaning is given by Options; a value that is not a key of Options is refused.
/// </summary>
public class EnumTargetVariable : TargetVariable<byte>
{
    public EnumTargetVariable() { }
    public EnumTargetVariable(byte val) : base(val) { }

    public virtual IDictionary<int, string> Options { get; } = new Dictionary<int, string>();

    public override byte Value
    {
        get => _value;
        set
        {
            // The byte is widened to int for the lookup; with keys 0 and 1, setting 2 throws and
            // leaves the value unchanged.
            if (!Options.ContainsKey(value))
                throw new ArgumentOutOfRangeException(nameof(Value), value, Name + ": not one of its options");
            _value = value;
            OnValueChanged();
        }
    }

    public override TargetDataType DataType => TargetDataType.Enum;

    /// <summary>
    /// A value with no option, possible after Extract, shows as its number.
    /// </summary>
    public override string ValAsString => Options.TryGetValue(_value, out string s) ? s : _value.ToString();
}

/// <summary>
/// ASCII text. With a fixed Size it is zero padded (or cut) to Size bytes.
/// </summary>
public class StringTargetVariable : TargetVariable<string>
{
    public StringTargetVariable() { _value = ""; }
    public StringTargetVariable(string val) : base(val) { }

    /// <summary>
    /// Always 0 here, so ToList appends a terminating zero and reads find the end by that zero; the
    /// padding branches act only in a subclass returning a fixed Size.
    /// </summary>
    public override int Size => 0;

    public override TargetDataType DataType => TargetDataType.String;

    public override string ValAsString => _value;

    public override List<byte> ToList()
    {
        // Null text is sent as empty, which is a single zero byte.
        List<byte> b = new List<byte>(Encoding.ASCII.GetBytes(_value ?? ""));
        if (Size == 0) b.Add(0);
        else if (b.Count > Size) b.RemoveRange(Size, b.Count - Size);
        while (b.Count < Size) b.Add(0);
        return b;
    }

    protected override int ExtractLength(List<byte> buff)
    {
        if (Size > 0) return Size;
        // Takes up to and including the first zero: for 41 42 00 05 it takes three bytes, leaving
        // 05 for the next variable; with no zero it takes the rest.
        int end = buff.IndexOf(0);
        return end < 0 ? buff.Count : end + 1;
    }

    protected override string Decode(byte[] b)
    {
        // Stops at the first zero, so the terminator and any padding are dropped.
        int end = Array.IndexOf(b, (byte)0);
        return Encoding.ASCII.GetString(b, 0, end < 0 ? b.Length : end);
    }
}

/// <summary>
/// Raw bytes. With Size 0 it takes all the bytes that are left.
/// </summary>
public class DataTargetVariable : TargetVariable<List<byte>>
{
    public DataTargetVariable() { _value = new List<byte>(); }
    public DataTargetVariable(List<byte> val) : base(val) { }

    /// <summary>
    /// Always 0, so ExtractLength takes every remaining byte and nothing is left for a variable
    /// decoded after it from the same buffer.
    /// </summary>
    public override int Size => 0;

    public override TargetDataType DataType => TargetDataType.Data;

    /// <summary>
    /// Hex bytes joined by hyphens, such as 01-0A-FF.
    /// </summary>
    public override string ValAsString => BitConverter.ToString(_value.ToArray());

    /// <summary>
    /// A copy, so changing the returned list does not change the value.
    /// </summary>
    public override List<byte> ToList() => new List<byte>(_value);

    protected override int ExtractLength(List<byte> buff) => Size > 0 ? Size : buff.Count;

    protected override List<byte> Decode(byte[] b) => new List<byte>(b);
}

/// <summary>
/// The Writable classes add only ITargetWritable, which WriteVariableCommand requires for Variable.
/// </summary>
public class WritableByteTargetVariable : ByteTargetVariable, ITargetWritable
{
    public WritableByteTargetVariable() { }
    public WritableByteTargetVariable(byte val) : base(val) { }
}

public class WritableEnumTargetVariable : EnumTargetVariable, ITargetWritable
{
    public WritableEnumTargetVariable() { }
    public WritableEnumTargetVariable(byte val) : base(val) { }
}

public class WritableUInt16TargetVariable : UInt16TargetVariable, ITargetWritable
{
    public WritableUInt16TargetVariable() { }
    public WritableUInt16TargetVariable(ushort val) : base(val) { }
}

public class WritableUInt32TargetVariable : UInt32TargetVariable, ITargetWritable
{
    public WritableUInt32TargetVariable() { }
    public WritableUInt32TargetVariable(uint val) : base(val) { }
}

public class WritableInt16TargetVariable : TargetVariable<short>, ITargetWritable
{
    public WritableInt16TargetVariable() { }
    public WritableInt16TargetVariable(short val) : base(val) { }
}

public class WritableInt32TargetVariable : TargetVariable<int>, ITargetWritable
{
    public WritableInt32TargetVariable() { }
    public WritableInt32TargetVariable(int val) : base(val) { }
}

public class WritableFloatTargetVariable : FloatTargetVariable, ITargetWritable
{
    public WritableFloatTargetVariable() { }
    public WritableFloatTargetVariable(float val) : base(val) { }
}

public class WritableDoubleTargetVariable : DoubleTargetVariable, ITargetWritable
{
    public WritableDoubleTargetVariable() { }
    public WritableDoubleTargetVariable(double val) : base(val) { }
}

public class WritableStringTargetVariable : StringTargetVariable, ITargetWritable
{
    public WritableStringTargetVariable() { }
    public WritableStringTargetVariable(string val) : base(val) { }
}

public class WritableDataTargetVariable : DataTargetVariable, ITargetWritable
{
    public WritableDataTargetVariable() { }
    public WritableDataTargetVariable(List<byte> val) : base(val) { }
}
