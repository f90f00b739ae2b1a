namespace CyvaLio
{
    public partial class ConverterCalculatorUtilities
    {
        /// <summary>
        /// Flow units by device code: m (velocity, m/s) below the volume units, which follow the
        /// flow unit list (m3 = 2 … BBL = 7).
        /// </summary>
        public enum FlowUnit { m = 1, m3, L, ML, ft3, gal, BBL }

        /// <summary>
        /// Flow and pulse volume units of the MC608.
        /// </summary>
        public enum FlowUnit608 { mL, cL, dL, L, hL, m3, ML, in3, ft3, gal, bbl }

        /// <summary>
        /// Pulse volume units, by the codes of the pulse unit parameter (mL = 1 … gal = 4).
        /// </summary>
        public enum PulUnit { mL = 1, L, m3, gal }

        /// <summary>
        /// Timebase codes, as in the flow timebase list (s = 1 … d = 4).
        /// </summary>
        public enum TempUnit { s = 1, m, h, d }

        public enum DiamUnit { mm, inches }
    }
}
