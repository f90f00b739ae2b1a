namespace FieldVerificator
{
    /// <summary>
    /// Built-in test limits of the verificator. DAC values are DAC counts, readings are % of full
    /// scale, resistances Ohm, currents mA, tolerances %.
    /// </summary>
    public class ParametriVerificator
    {
        public Simulazione Simul = new Simulazione();
        public Sensore TestSensore = new Sensore();
        public Uscita4_20mA Para4_20mA = new Uscita4_20mA();
        public CorrenteBobina ICoil = new CorrenteBobina();

        public class Simulazione
        {
            public uint DAC_Zero = 32768;
            public float zero_Res_min = -0.5f;
            public float zero_Res_max = 0.5f;
            public uint DAC_Low_608 = 34406;
            public uint DAC_Low_406 = 36044;
            public float Low_Res_min = 9.0f;
            public float Low_Res_max = 11.0f;
            public float HI_Res_min = 79.0f;
            public float HI_Res_max = 81.0f;
            public uint DAC_Hi_608 = 45875;
            public uint DAC_Hi_406 = 58982;
            public float Tolleranza_MaxPerc = 2.0f;
            public float Tolleranza_MinPerc = 1.0f;
        }

        public class Sensore
        {
            public float R_Coil_min = 20.0f;
            public float R_Coil_max = 500.0f;
            public float RL_Min = 100.0f;
            public float RH_Min = 20000000.0f;
            public float MaxDiffPerc = 20.0f;
        }

        public class Uscita4_20mA
        {
            public float Offset_min = -0.05f;
            public float Offset_max = 0.05f;
            public float Offset_limit = 0.1f;
            public float I4mA_min = 3.98f;
            public float I4mA_max = 4.02f;
            public float I4mA_limit = 0.1f;
            public float I12mA_min = 11.98f;
            public float I12mA_max = 12.02f;
            public float I12mA_limit = 0.1f;
            public float I20mA_min = 19.98f;
            public float I20mA_max = 20.02f;
            public float I20mA_limit = 0.1f;
        }

        public class CorrenteBobina
        {
            public float Offset_min = -0.5f;
            public float Offset_max = 0.5f;
            public float I_125mA_min = 123.75f;
            public float I_125mA_max = 126.25f;
            public float I_65mA_min = 64.35f;
            public float I_65mA_max = 65.65f;
            public float I_50mA_min = 49.5f;
            public float I_50mA_max = 50.5f;
            public float I_31mA_min = 30.69f;
            public float I_31mA_max = 31.31f;
            public float I_25mA_min = 24.75f;
            public float I_25mA_max = 25.25f;
            public float Tolleranza_MinPerc = 1.0f;
            public float Tolleranza_MaxPerc = 2.0f;
        }
    }
}
