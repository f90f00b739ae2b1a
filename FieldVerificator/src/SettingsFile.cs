using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace FieldVerificator
{
    /// <summary>
    /// VerificatorSettings.xml: the ParametriVerificator limits as one flat XML record.
    /// </summary>
    public class SettingsFile
    {
        public uint Simulazione_DAC_Zero;
        public float Simulazione_zero_Res_min;
        public float Simulazione_zero_Res_max;
        public uint Simulazione_DAC_Low_608;
        public uint Simulazione_DAC_Low_406;
        public float Simulazione_Low_Res_min;
        public float Simulazione_Low_Res_max;
        public float Simulazione_HI_Res_min;
        public float Simulazione_HI_Res_max;
        public uint Simulazione_DAC_Hi_608;
        public uint Simulazione_DAC_Hi_406;
        public float Simulazione_Tolleranza_MaxPerc;
        public float Simulazione_Tolleranza_MinPerc;

        public float TestSens_R_Coil_min;
        public float TestSens_R_Coil_max;
        public float TestSens_RL_Min;
        public float TestSens_RH_Min;
        public float TestSens_MaxDiffPerc;

        public float I4_20mA_Offset_min;
        public float I4_20mA_Offset_max;
        public float I4_20mA_Offset_limit;
        public float I4_20mA_I4mA_min;
        public float I4_20mA_I4mA_max;
        public float I4_20mA_I4mA_limit;
        public float I4_20mA_I12mA_min;
        public float I4_20mA_I12mA_max;
        public float I4_20mA_I12mA_limit;
        public float I4_20mA_I20mA_min;
        public float I4_20mA_I20mA_max;
        public float I4_20mA_I20mA_limit;

        public float ParaICoil_Offset_min;
        public float ParaICoil_Offset_max;
        public float ParaICoil_I_125mA_min;
        public float ParaICoil_I_125mA_max;
        public float ParaICoil_I_65mA_min;
        public float ParaICoil_I_65mA_max;
        public float ParaICoil_I_50mA_min;
        public float ParaICoil_I_50mA_max;
        public float ParaICoil_I_31mA_min;
        public float ParaICoil_I_31mA_max;
        public float ParaICoil_I_25mA_min;
        public float ParaICoil_I_25mA_max;
        public float ParaICoil_Tolleranza_MinPerc;
        public float ParaICoil_Tolleranza_MaxPerc;

        public static SettingsFile Load(string path)
        {
            using (TextReader reader = new StreamReader(path))
                return (SettingsFile)new XmlSerializer(typeof(SettingsFile)).Deserialize(reader);
        }

        // Field Group_Name sets Name in that group of the parameters (Simulazione_DAC_Zero: Simul.DAC_Zero).
        public void CopyTo(ParametriVerificator p)
        {
            var groups = new (string prefix, object target)[] { ("Simulazione_", p.Simul), ("TestSens_", p.TestSensore), ("I4_20mA_", p.Para4_20mA), ("ParaICoil_", p.ICoil) };
            foreach (FieldInfo f in typeof(SettingsFile).GetFields())
                foreach (var (prefix, target) in groups.Where(g => f.Name.StartsWith(g.prefix)))
                    target.GetType().GetField(f.Name.Substring(prefix.Length)).SetValue(target, f.GetValue(this));
        }
    }
}
