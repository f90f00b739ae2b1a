using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniversalConnect.StdCommands;

namespace UniversalConnect.Memory;

/// <summary>
/// The converter family and the name/ID tables of its variables, built from the variable classes
/// of this library.
/// </summary>
public class Parameters
{
    private static Parameters _instance;
    public static Parameters Instance => _instance ??= new Parameters();

    /// <summary>
    /// Key of the converter family (aliases name the same family); User/Service/Factory are access
    /// levels.
    /// </summary>
    public enum RunningKeys
    {
        User = 1,
        Service = 2,
        Factory = 3,
        MC406 = 0xA5, Mc406 = MC406, MC406_Key = MC406, RunningMC406 = MC406, IR = MC406, MC3 = MC406,
        MC7000 = 0xB5, Mc7000 = MC7000, MC7000_Key = MC7000, RunningMUT7000 = MC7000, Fusion = MC7000,
        MC7000C = MC7000, MC7Batch = MC7000,
        MC808 = 0xC5, Mc808 = MC808, RunningMC808 = MC808,
        MC608 = 0xD5, MC6 = MC608, RunningMC608 = MC608, Modbus = MC608,
        MUT5000 = 0xE5,
        MUT6000 = 0xF5,
        Running = 0xFF,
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
        try { types = typeof(Parameters).Assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }   // where WPF is absent
        foreach (Type t in types.Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
        {
            if (typeof(IEEPROMvariable).IsAssignableFrom(t))
            {
                IEEPROMvariable v = (IEEPROMvariable)Activator.CreateInstance(t);
                EEpromBudlesList[t.Name] = v.ID;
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
}
