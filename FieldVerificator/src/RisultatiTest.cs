namespace FieldVerificator
{
    /// <summary>
    /// Results of the sensor test: the readings, their grades and the log steps.
    /// </summary>
    public static class RisultatiTest
    {
        public enum Esito
        {
            DaEseguire,
            FAIL,
            PASS_Def,
            PASS_Verify
        }

        public class TestStep
        {
            public int ID { get; set; }
            public string Device { get; set; }
            public string Description { get; set; }
            public string Reference { get; set; }
            public string Reading { get; set; }
            public string Result { get; set; }
        }

        public class RisultatiSensore
        {
            public float R_Coil, RL_DC, RL_EC, RL_TC, RH_AC, RH_DC, RH_EC, RH_TC;
            public Esito Esito_R_Coil, Esito_RL_DC, Esito_RL_EC, Esito_RL_TC, Esito_RH_AC, Esito_RH_DC, Esito_RH_EC, Esito_RH_TC, Esito;
            public TestStep Test_R_Coil = new TestStep { Description = "Coil Resistance" };
        }

        public static RisultatiSensore Sensore = new RisultatiSensore();

        // Starts a new sensor result set: readings 0, every grade DaEseguire.
        public static void Init_Sensore()
        {
            Sensore = new RisultatiSensore();
        }
    }
}
