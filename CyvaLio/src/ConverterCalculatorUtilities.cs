using System;
using System.Globalization;
using System.Windows.Input;

namespace CyvaLio
{
    /// <summary>
    /// The unit converter: flow rate, velocity and diameter of a pipe, each worked out from the other two.
    /// </summary>
    public partial class ConverterCalculatorUtilities : ObservableObject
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

        private static ConverterCalculatorUtilities _instance;
        public static ConverterCalculatorUtilities Instance => _instance ??= new ConverterCalculatorUtilities();

        /// <summary>True when the pulse output's estimated drain suits battery operation (flow L/h, pulse L, pulse ms).</summary>
        public bool CheckPowerConsumption(double flowLH, double pulseVolumeL, double pulseLengthMs)
            => UIElements.Instance.CheckPowerConsumption(flowLH, pulseVolumeL, pulseLengthMs);

        public FlowUnit[] FlowUnits { get; } = Enum.GetValues<FlowUnit>();
        public TempUnit[] TempUnits { get; } = Enum.GetValues<TempUnit>();
        public DiamUnit[] DiamUnits { get; } = Enum.GetValues<DiamUnit>();

        private string _diameterTxt, _velocityTxt, _flowrateTxt, _resultMessage;
        private FlowUnit _flowUnitSelected = FlowUnit.m3;
        private TempUnit _tempUnitSelected = TempUnit.h;
        private DiamUnit _diamUnitSelected = DiamUnit.mm;
        public string DiameterTxt { get => _diameterTxt; set { _diameterTxt = value; OnPropertyChanged(nameof(DiameterTxt)); } }
        /// <summary>Velocity in m/s.</summary>
        public string VelocityTxt { get => _velocityTxt; set { _velocityTxt = value; OnPropertyChanged(nameof(VelocityTxt)); } }
        public string FlowrateTxt { get => _flowrateTxt; set { _flowrateTxt = value; OnPropertyChanged(nameof(FlowrateTxt)); } }
        public FlowUnit FlowUnitSelected { get => _flowUnitSelected; set { _flowUnitSelected = value; OnPropertyChanged(nameof(FlowUnitSelected)); } }
        public TempUnit TempUnitSelected { get => _tempUnitSelected; set { _tempUnitSelected = value; OnPropertyChanged(nameof(TempUnitSelected)); } }
        public DiamUnit DiamUnitSelected { get => _diamUnitSelected; set { _diamUnitSelected = value; OnPropertyChanged(nameof(DiamUnitSelected)); } }
        /// <summary>Empty after a calculation, else what was missing or not a number.</summary>
        public string ResultMessage { get => _resultMessage; set { _resultMessage = value; OnPropertyChanged(nameof(ResultMessage)); } }

        public ICommand CalculateFlowCmd => new RelayCommand(p => Calculate(nameof(FlowrateTxt)));
        public ICommand CalculateVelocityCmd => new RelayCommand(p => Calculate(nameof(VelocityTxt)));
        public ICommand CalculateDiameterCmd => new RelayCommand(p => Calculate(nameof(DiameterTxt)));
        public ICommand ResetFlowCmd => new RelayCommand(p => { DiameterTxt = VelocityTxt = FlowrateTxt = ResultMessage = null; });

        /// <summary>Flow (in the chosen unit per time base) that one m/s gives through a bore of diameter d.</summary>
        private double FlowPerVelocity(double d)
        {
            double metres = DiamUnitSelected == DiamUnit.inches ? d * 0.0254 : d / 1000;
            double area = FlowUnitSelected == FlowUnit.m ? 1 : Math.PI / 4 * metres * metres;
            double perSecond = area * FlowUnitSelected switch
            {
                FlowUnit.L => 1000, FlowUnit.ML => 0.001, FlowUnit.ft3 => 35.3147, FlowUnit.gal => 264.172, FlowUnit.BBL => 6.28981,
                _ => 1,
            };
            return perSecond * TempUnitSelected switch { TempUnit.m => 60, TempUnit.h => 3600, TempUnit.d => 86400, _ => 1 };
        }

        private static bool Read(string text, out double value)
            => double.TryParse(text?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value > 0;

        /// <summary>Works out the named field from the other two.</summary>
        public void Calculate(string field)
        {
            double d = 0, v = 0, q = 0;
            bool ok = (field == nameof(DiameterTxt) || Read(DiameterTxt, out d))
                   && (field == nameof(VelocityTxt) || Read(VelocityTxt, out v))
                   && (field == nameof(FlowrateTxt) || Read(FlowrateTxt, out q));
            if (!ok)
            {
                ResultMessage = "Enter a number greater than 0 in the other two fields";
                return;
            }
            ResultMessage = null;
            if (field == nameof(FlowrateTxt)) FlowrateTxt = (v * FlowPerVelocity(d)).ToString("0.###", CultureInfo.InvariantCulture);
            else if (field == nameof(VelocityTxt)) VelocityTxt = (q / FlowPerVelocity(d)).ToString("0.###", CultureInfo.InvariantCulture);
            else
            {
                double perMm2 = FlowPerVelocity(1) * v;
                DiameterTxt = Math.Sqrt(q / perMm2).ToString("0.##", CultureInfo.InvariantCulture);
            }
        }
    }
}
