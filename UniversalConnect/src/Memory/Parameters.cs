/*
 * Parameters is a singleton that holds two kinds of lookup. The first is a set of name and ID
 * tables, built once by reflection over this library's variable classes. The second is the list of
 * the running model's parameters, which LoadXmlFile reads from an XML file. Each entry in that
 * file becomes a Type* variable through Create, and the variable keeps its ParameterDefinition for
 * ID, name, description, size and options. The Get*Parameter accessors and GetVarEdit search only
 * the list from the last LoadXmlFile call, so they return null until a file has been loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using UniversalConnect.StdCommands;

namespace UniversalConnect.Memory;

/// <summary>
/// The converter family and the name/ID tables of its variables, built from the variable classes
/// of this library.
/// </summary>
public class Parameters
{
    private static Parameters _instance;
    /// <summary>
    /// The instance, and with it the reflection scan in the constructor, is created on the first
    /// read of Instance.
    /// </summary>
    public static Parameters Instance => _instance ??= new Parameters();

    /// <summary>
    /// Key of the converter family (aliases name the same family); User/Service/Factory are access
    /// levels.
    /// </summary>
    public enum RunningKeys
    {
        /// <summary>No converter key read: nothing real is connected.</summary>
        Simulate = 0,
        User = 1,
        Service = 2,
        Factory = 3,
        /// <summary>
        /// Aliases share one value, so comparing RunningKey with any of them gives the same result;
        /// Fusion, MC7000 and MC7Batch are all 0xB5.
        /// </summary>
        MC406 = 0xA5, Mc406 = MC406, MC406_Key = MC406, RunningMC406 = MC406, IR = MC406, MC3 = MC406,
        MC7000 = 0xB5, Mc7000 = MC7000, MC7000_Key = MC7000, RunningMUT7000 = MC7000, Fusion = MC7000,
        MC7000C = MC7000, MC7Batch = MC7000,
        MC808 = 0xC5, Mc808 = MC808, RunningMC808 = MC808,
        MUT5000 = 0xE5,
        MUT6000 = 0xF5,
        /// <summary>The MC608, which runs over Modbus.</summary>
        Running = 0xFF, MC608 = Running, MC6 = Running, RunningMC608 = Running, Modbus = Running,
    }

    /// <summary>Access keys compared with RunningKey.</summary>
    public static class RKey
    {
        /// <summary>
        /// Equals RunningKeys.Factory, value 3.
        /// </summary>
        public const RunningKeys FACTORY = RunningKeys.Factory;
    }

    public enum ConverterModels
    {
        MC406,
        BT_RS485,
        MC7000,
        MC808,
        ECO_201_PIPE,
        M2200,
        Socket485,
    }

    /// <summary>EEPROM variable class name to its ID.</summary>
    public Dictionary<string, uint> EEpromBudlesList { get; } = new();
    /// <summary>RAM variable class name to the number of its RAM address.</summary>
    public Dictionary<string, uint> RamBudlesList { get; } = new();
    /// <summary>EEPROM and GSM variable description to its ID.</summary>
    public Dictionary<string, uint> ParametersDescritionList { get; } = new();

    private Parameters()
    {
        Type[] types;
        // GetTypes throws ReflectionTypeLoadException when some types cannot be loaded; the catch
        // keeps the non-null entries, which are the types that did load.
        try { types = typeof(Parameters).Assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }   // where WPF is absent
        // Skipping types declared inside Parameters keeps the Type* classes out of the tables,
        // since they implement IEEPROMvariable but carry an empty definition here. GetConstructor
        // with EmptyTypes finds only a public parameterless constructor.
        foreach (Type t in types.Where(t => !t.IsAbstract && t.DeclaringType != typeof(Parameters) && t.GetConstructor(Type.EmptyTypes) != null))
        {
            // The tests run in order, so a type that implements both IEEPROMvariable and
            // IRAMvariable lands only in the EEPROM tables.
            if (typeof(IEEPROMvariable).IsAssignableFrom(t))
            {
                IEEPROMvariable v = (IEEPROMvariable)Activator.CreateInstance(t);
                // The indexer overwrites, so when two types share a name the one enumerated last
                // wins and no exception is thrown.
                EEpromBudlesList[t.Name] = v.ID;
                // Keyed by ToString, so two variables with the same description keep only the
                // later ID.
                ParametersDescritionList[v.ToString()] = v.ID;
            }
            else if (typeof(IGSMvariable).IsAssignableFrom(t))
            {
                IGSMvariable v = (IGSMvariable)Activator.CreateInstance(t);
                ParametersDescritionList[v.ToString()] = v.ID;
            }
            else if (typeof(IRAMvariable).IsAssignableFrom(t))
                RamBudlesList[t.Name] = (uint)((IRAMvariable)Activator.CreateInstance(t)).Address;
        }
    }

    /// <summary>Family key of the connected converter (or the access level).</summary>
    public RunningKeys RunningKey { get; set; }

    public ConverterModels RunningDevice { get; set; }

    /// <summary>File name (e.g. MC406.xml) of the running model's parameter file, as last given to LoadXmlFile.</summary>
    public string RunningXmlFile { get; private set; } = "";

    /// <summary>The running model's parameters; each Info is the live variable that reads and writes use.</summary>
    public ObservableCollection<ParameterView> DeviceParametersViewList { get; private set; } = new();

    /// <summary>
    /// Reads a model's parameter file (root Parameters, one Parameter element each) and makes its
    /// parameters the running ones.
    /// </summary>
    public ObservableCollection<ParameterView> LoadXmlFile(string file)
    {
        List<ParameterDefinition> defs;
        using (StreamReader reader = new StreamReader(file))
            defs = (List<ParameterDefinition>)new XmlSerializer(typeof(List<ParameterDefinition>), new XmlRootAttribute("Parameters")).Deserialize(reader);
        ObservableCollection<ParameterView> list = new();
        foreach (ParameterDefinition def in defs)
        {
            // Create returns null for a Type it does not map, and that entry is dropped.
            ITargetWritable v = Create(def);
            if (v != null)
                list.Add(new ParameterView { Info = v, Name = def.Name, Description = def.Description, Index = list.Count, ValAsString = v.ValAsString });
        }
        // A new collection replaces the old one rather than being filled in place, so code holding
        // the previous collection keeps the old entries.
        DeviceParametersViewList = list;
        // Only the file name is kept, not the directory.
        RunningXmlFile = Path.GetFileName(file);
        return list;
    }

    /// <summary>A new variable for the running parameter of this full name (EE_/SEE_...), holding the live value, to be filled and sent; null when unknown.</summary>
    public ITargetWritable GetVarEdit(string name)
    {
        // The name must match exactly, prefix included, and the first match is used.
        ParameterView par = DeviceParametersViewList.FirstOrDefault(p => p.Name == name);
        // A separate variable is built from the same definition, so edits leave the live Info
        // unchanged. Entries whose Info is not one of the Type* classes give null.
        ITargetWritable v = par?.Info is IDefined d ? Create(d.Definition) : null;
        // The live value reaches the copy as bytes: ToList of the live variable fed into Extract
        // of the new one.
        v?.Extract(par.Info.ToList());
        return v;
    }

    /// <summary>
    /// Callers pass the name without prefix; the typed accessors differ only in the type they cast
    /// to.
    /// </summary>
    public WritableByteTargetVariable GetByteParameter(string name) => Get<WritableByteTargetVariable>(name);
    public WritableEnumTargetVariable GetEnumParameter(string name) => Get<WritableEnumTargetVariable>(name);
    public WritableUInt16TargetVariable GetUint16Parameter(string name) => Get<WritableUInt16TargetVariable>(name);
    public WritableUInt32TargetVariable GetUint32Parameter(string name) => Get<WritableUInt32TargetVariable>(name);
    public WritableFloatTargetVariable GetFloatParameter(string name) => Get<WritableFloatTargetVariable>(name);
    public WritableStringTargetVariable GetStringParameter(string name) => Get<WritableStringTargetVariable>(name);
    public WritableDataTargetVariable GetDataParameter(string name) => Get<WritableDataTargetVariable>(name);

    /// <summary>The live variable named EE_name, else SEE_name; null when the model has none of that type.</summary>
    private T Get<T>(string name) where T : class
    {
        // With name Baud, EE_Baud is looked for first, then SEE_Baud. If an EE_ entry exists but
        // is of another type, the cast gives null and the SEE_ entry is not tried.
        ParameterView par = DeviceParametersViewList.FirstOrDefault(p => p.Name == "EE_" + name)
                         ?? DeviceParametersViewList.FirstOrDefault(p => p.Name == "SEE_" + name);
        return par?.Info as T;
    }

    private static ITargetWritable Create(ParameterDefinition def)
    {
        ITargetWritable v = def.Type switch
        {
            TargetDataType.UInt8 => new TypeByte(),
            TargetDataType.Enum => new TypeEnum(),
            TargetDataType.UInt16 => new TypeUint16(),
            TargetDataType.Int16 => new TypeInt16(),
            TargetDataType.UInt32 => new TypeUint32(),
            TargetDataType.Float => new TypeFloat(),
            TargetDataType.Double => new TypeDouble(),
            TargetDataType.String => new TypeString(),
            TargetDataType.Data => new TypeData(),
            _ => null,
        };
        // Every non-null result of the switch is a Type* class, so each one gets its definition
        // attached here.
        if (v is IDefined d) d.Definition = def;
        return v;
    }

    /// <summary>One entry of a parameter file; ID is what frames carry, Size fixes a String/Data length.</summary>
    [XmlType("Parameter")]
    public class ParameterDefinition
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public uint ID;
        [XmlAttribute] public TargetDataType Type;
        /// <summary>
        /// Read only by TypeString and TypeData. When the attribute is absent it stays 0.
        /// </summary>
        [XmlAttribute] public int Size;
        [XmlAttribute] public string Description;
        /// <summary>
        /// Options starts empty, so a parameter without Option elements has an empty list rather
        /// than null.
        /// </summary>
        [XmlElement("Option")] public List<ParameterOption> Options = new();

        /// <summary>
        /// Takes the text after the first underscore and appends _ADDR, so EE_BAUD parses as
        /// BAUD_ADDR. A name without an underscore is used whole, because IndexOf gives -1 and the
        /// substring starts at 0. When parsing fails the default EEPROMAddresses value is returned.
        /// </summary>
        internal EEPROMAddresses Address =>
            Enum.TryParse(Name?.Substring(Name.IndexOf('_') + 1) + "_ADDR", out EEPROMAddresses a) ? a : default;
    }

    /// <summary>
    /// For an Option element with Value 1 and text On, Value is 1 and Text is On.
    /// </summary>
    public class ParameterOption
    {
        [XmlAttribute] public int Value;
        [XmlText] public string Text;
    }

    /// <summary>
    /// Being private, this interface is visible only inside Parameters, where Create and GetVarEdit
    /// use it to reach the definition.
    /// </summary>
    private interface IDefined
    {
        ParameterDefinition Definition { get; set; }
    }

    /// <summary>
    /// Each Type* class follows one pattern. Name and ToString fall back to the base class when the
    /// definition lacks them, and ID and Address come from the definition.
    /// </summary>
    public class TypeByte : WritableByteTargetVariable, IEEPROMvariable, IDefined
    {
        /// <summary>
        /// Starts as an empty definition, so the members work before Create sets it; ID is then 0.
        /// </summary>
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
    }

    public class TypeEnum : WritableEnumTargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
        /// <summary>
        /// The dictionary is rebuilt on each read, and ToDictionary throws ArgumentException if two
        /// options share a Value.
        /// </summary>
        public override IDictionary<int, string> Options => Definition.Options.ToDictionary(o => o.Value, o => o.Text);
    }

    public class TypeUint16 : WritableUInt16TargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
    }

    public class TypeInt16 : WritableInt16TargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
    }

    public class TypeUint32 : WritableUInt32TargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
    }

    public class TypeFloat : WritableFloatTargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
    }

    public class TypeDouble : WritableDoubleTargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
    }

    public class TypeString : WritableStringTargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
        /// <summary>
        /// The length comes from the file's Size attribute, so a String entry without one has Size
        /// 0.
        /// </summary>
        public override int Size => Definition.Size;
    }

    public class TypeData : WritableDataTargetVariable, IEEPROMvariable, IDefined
    {
        public ParameterDefinition Definition { get; set; } = new();
        public override string Name => Definition.Name ?? base.Name;
        public override string ToString() => Definition.Description ?? base.ToString();
        public uint ID => Definition.ID;
        public EEPROMAddresses Address => Definition.Address;
        /// <summary>
        /// As in TypeString, the byte length comes from the definition, not from the base class.
        /// </summary>
        public override int Size => Definition.Size;
    }
}
