/*
 * Holds one shared set of writable device parameters, one property for each setting, and each
 * property holds an object whose kind is byte, enum, UInt16, UInt32, float, string or data.
 * Callers reach the set through WritableParameters.Instance. They either read a property and work
 * with the object it returns, or they hand over another object through its setter. The setter
 * stores that object and calls OnPropertyChanged with the property's name, so bindings that go
 * through the property move to the new object. Init uses the same setters to put a fresh empty
 * object into each property. Code that keeps a reference from before a replacement still holds the
 * old object, and later changes reach it only through the property again.
 */
using UniversalConnect.StdCommands;

namespace PelneTia
{
    /// <summary>
    /// Shared copy of the device's writable parameters: UIElements hands over its parameter objects
    /// (references) after each update, so 003 and the pages read the same objects. Init empties them.
    /// </summary>
    public class WritableParameters : ObservableObject
    {
        /// <summary>
        /// Null until the first read of Instance, and then set once and never replaced. Init resets
        /// the parameters but keeps this object, so code that stored Instance in a field or a
        /// binding source still points at the live set after a reset.
        /// </summary>
        private static WritableParameters _instance = null;
        /// <summary>
        /// Lazy accessor. The first get builds the object, and the field initializers below give it
        /// a full set of empty parameters. Every later get returns that same object.
        /// </summary>
        public static WritableParameters Instance
        {
            get
            {
                // Only the first call reaches the constructor. On any later call _instance is
                // already set and the branch is skipped, so exactly one WritableParameters is made
                // for as long as this field holds it.
                if (_instance == null)
                {
                    _instance = new WritableParameters();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Each backing field starts with its own new, empty object. Before any device data is
        /// handed over, and before Init has ever run, every getter returns an object rather than
        /// null, so bindings into a parameter's members can resolve at startup.
        /// </summary>
        private WritableByteTargetVariable _flowrateTechUnit = new WritableByteTargetVariable();
        public WritableByteTargetVariable FlowrateTechUnit
        {
            get { return _flowrateTechUnit; }
            // The setter stores and notifies only when value != the current object. If the type
            // defines no operator of its own, this is a reference test. Handing over the same
            // object again is then silent, even if its contents changed meanwhile, and any other
            // object, null included, is stored and announced. Every property below uses this same
            // pattern with its own field and name.
            set { if (value != _flowrateTechUnit) { _flowrateTechUnit = value; OnPropertyChanged(nameof(FlowrateTechUnit)); } }
        }

        /// <summary>
        /// The property's declared type fixes which kind of object a caller may hand over. Here
        /// only a WritableEnumTargetVariable fits, and trying to assign a byte-kind object is a
        /// compile error. So each setting stays tied to one kind whichever code path replaces it.
        /// </summary>
        private WritableEnumTargetVariable _flowrateTimeBase = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable FlowrateTimeBase
        {
            get { return _flowrateTimeBase; }
            set { if (value != _flowrateTimeBase) { _flowrateTimeBase = value; OnPropertyChanged(nameof(FlowrateTimeBase)); } }
        }

        private WritableByteTargetVariable _flowrateNdigit = new WritableByteTargetVariable();
        public WritableByteTargetVariable FlowrateNdigit
        {
            get { return _flowrateNdigit; }
            set { if (value != _flowrateNdigit) { _flowrateNdigit = value; OnPropertyChanged(nameof(FlowrateNdigit)); } }
        }

        private WritableByteTargetVariable _flowrateFullscale = new WritableByteTargetVariable();
        public WritableByteTargetVariable FlowrateFullscale
        {
            get { return _flowrateFullscale; }
            set { if (value != _flowrateFullscale) { _flowrateFullscale = value; OnPropertyChanged(nameof(FlowrateFullscale)); } }
        }

        /// <summary>
        /// The accumulators share one unit object. AccumulatorNdigit, just below, is a separate
        /// byte-kind object, so replacing the unit does not replace the digit count, and the two
        /// notifications come separately.
        /// </summary>
        private WritableEnumTargetVariable _accumulatorsTechUnit = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable AccumulatorsTechUnit
        {
            get { return _accumulatorsTechUnit; }
            set { if (value != _accumulatorsTechUnit) { _accumulatorsTechUnit = value; OnPropertyChanged(nameof(AccumulatorsTechUnit)); } }
        }

        private WritableByteTargetVariable _accumulatorNdigit = new WritableByteTargetVariable();
        public WritableByteTargetVariable AccumulatorNdigit
        {
            get { return _accumulatorNdigit; }
            set { if (value != _accumulatorNdigit) { _accumulatorNdigit = value; OnPropertyChanged(nameof(AccumulatorNdigit)); } }
        }

        /// <summary>
        /// PlogTime is byte-kind like the flowrate settings above it, and it is replaced on its own
        /// like every other property.
        /// </summary>
        private WritableByteTargetVariable _plogTime = new WritableByteTargetVariable();
        public WritableByteTargetVariable PlogTime
        {
            get { return _plogTime; }
            set { if (value != _plogTime) { _plogTime = value; OnPropertyChanged(nameof(PlogTime)); } }
        }

        /// <summary>
        /// The diameter is held in a UInt16-kind object, not a byte-kind one, so code that hands
        /// over a new object here must build a WritableUInt16TargetVariable.
        /// </summary>
        private WritableUInt16TargetVariable _sensorDiameter = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable SensorDiameter
        {
            get { return _sensorDiameter; }
            set { if (value != _sensorDiameter) { _sensorDiameter = value; OnPropertyChanged(nameof(SensorDiameter)); } }
        }

        /// <summary>
        /// CustomInfoEnable is its own byte-kind object. This class makes no link between it and
        /// the Custom string properties below: setting or replacing one leaves the others as they
        /// are.
        /// </summary>
        private WritableByteTargetVariable _customInfoEnable = new WritableByteTargetVariable();
        public WritableByteTargetVariable CustomInfoEnable
        {
            get { return _customInfoEnable; }
            set { if (value != _customInfoEnable) { _customInfoEnable = value; OnPropertyChanged(nameof(CustomInfoEnable)); } }
        }

        /// <summary>
        /// The device name, converter id, sensor model and sensor id each come in two string-kind
        /// objects, the plain one and a Custom one. The two of a pair are stored and replaced
        /// separately, so a caller that wants both changed must assign both, and that gives two
        /// notifications.
        /// </summary>
        private WritableStringTargetVariable _deviceName = new WritableStringTargetVariable();
        public WritableStringTargetVariable DeviceName
        {
            get { return _deviceName; }
            set { if (value != _deviceName) { _deviceName = value; OnPropertyChanged(nameof(DeviceName)); } }
        }

        private WritableStringTargetVariable _customDeviceName = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomDeviceName
        {
            get { return _customDeviceName; }
            set { if (value != _customDeviceName) { _customDeviceName = value; OnPropertyChanged(nameof(CustomDeviceName)); } }
        }

        private WritableStringTargetVariable _converterId = new WritableStringTargetVariable();
        public WritableStringTargetVariable ConverterId
        {
            get { return _converterId; }
            set { if (value != _converterId) { _converterId = value; OnPropertyChanged(nameof(ConverterId)); } }
        }

        private WritableStringTargetVariable _customConvID = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomConvID
        {
            get { return _customConvID; }
            set { if (value != _customConvID) { _customConvID = value; OnPropertyChanged(nameof(CustomConvID)); } }
        }

        private WritableStringTargetVariable _sensorModel = new WritableStringTargetVariable();
        public WritableStringTargetVariable SensorModel
        {
            get { return _sensorModel; }
            set { if (value != _sensorModel) { _sensorModel = value; OnPropertyChanged(nameof(SensorModel)); } }
        }

        private WritableStringTargetVariable _customSensorModel = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomSensorModel
        {
            get { return _customSensorModel; }
            set { if (value != _customSensorModel) { _customSensorModel = value; OnPropertyChanged(nameof(CustomSensorModel)); } }
        }

        private WritableStringTargetVariable _sensorId = new WritableStringTargetVariable();
        public WritableStringTargetVariable SensorId
        {
            get { return _sensorId; }
            set { if (value != _sensorId) { _sensorId = value; OnPropertyChanged(nameof(SensorId)); } }
        }

        private WritableStringTargetVariable _customSensorId = new WritableStringTargetVariable();
        public WritableStringTargetVariable CustomSensorId
        {
            get { return _customSensorId; }
            set { if (value != _customSensorId) { _customSensorId = value; OnPropertyChanged(nameof(CustomSensorId)); } }
        }

        /// <summary>
        /// KaRatio is float-kind. Like every property here, replacing it drops this class's
        /// reference to the old object without clearing it.
        /// </summary>
        private WritableFloatTargetVariable _kaRatio = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable KaRatio
        {
            get { return _kaRatio; }
            set { if (value != _kaRatio) { _kaRatio = value; OnPropertyChanged(nameof(KaRatio)); } }
        }

        /// <summary>
        /// CalibrationDate is a string-kind object. The two date-time fields of the lost-data group
        /// further down use WritableDataTargetVariable instead, so the two kinds of date cannot be
        /// swapped for one another.
        /// </summary>
        private WritableStringTargetVariable _calibrationDate = new WritableStringTargetVariable();
        public WritableStringTargetVariable CalibrationDate
        {
            get { return _calibrationDate; }
            set { if (value != _calibrationDate) { _calibrationDate = value; OnPropertyChanged(nameof(CalibrationDate)); } }
        }

        /// <summary>
        /// The pulse-output settings are three objects of mixed kinds: length and volume as UInt16,
        /// and the unit as enum. Each is replaced and announced on its own.
        /// </summary>
        private WritableUInt16TargetVariable _pulseLength = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable PulseLength
        {
            get { return _pulseLength; }
            set { if (value != _pulseLength) { _pulseLength = value; OnPropertyChanged(nameof(PulseLength)); } }
        }

        private WritableEnumTargetVariable _pulseOutputTechUnit = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable PulseOutputTechUnit
        {
            get { return _pulseOutputTechUnit; }
            set { if (value != _pulseOutputTechUnit) { _pulseOutputTechUnit = value; OnPropertyChanged(nameof(PulseOutputTechUnit)); } }
        }

        private WritableUInt16TargetVariable _pulseOutputVolume = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable PulseOutputVolume
        {
            get { return _pulseOutputVolume; }
            set { if (value != _pulseOutputVolume) { _pulseOutputVolume = value; OnPropertyChanged(nameof(PulseOutputVolume)); } }
        }

        /// <summary>
        /// The password is held as a UInt32-kind object in the same way as every other setting. Any
        /// reader of Instance can reach it, and Init swaps it for an empty object on reset.
        /// </summary>
        private WritableUInt32TargetVariable _password = new WritableUInt32TargetVariable();
        public WritableUInt32TargetVariable Password
        {
            get { return _password; }
            set { if (value != _password) { _password = value; OnPropertyChanged(nameof(Password)); } }
        }

        /// <summary>
        /// EmptyPipeCfg, EnergyOption and PressureOption are enum-kind objects. EnableBoard420mA,
        /// after them, is byte-kind, while EnableBoardBTRS485 further down is enum-kind, so the two
        /// board switches need different object types.
        /// </summary>
        private WritableEnumTargetVariable _emptyPipeCfg = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable EmptyPipeCfg
        {
            get { return _emptyPipeCfg; }
            set { if (value != _emptyPipeCfg) { _emptyPipeCfg = value; OnPropertyChanged(nameof(EmptyPipeCfg)); } }
        }

        private WritableEnumTargetVariable _energyOption = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable EnergyOption
        {
            get { return _energyOption; }
            set { if (value != _energyOption) { _energyOption = value; OnPropertyChanged(nameof(EnergyOption)); } }
        }

        private WritableEnumTargetVariable _pressureOption = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable PressureOption
        {
            get { return _pressureOption; }
            set { if (value != _pressureOption) { _pressureOption = value; OnPropertyChanged(nameof(PressureOption)); } }
        }

        private WritableByteTargetVariable _enableBoard420mA = new WritableByteTargetVariable();
        public WritableByteTargetVariable EnableBoard420mA
        {
            get { return _enableBoard420mA; }
            set { if (value != _enableBoard420mA) { _enableBoard420mA = value; OnPropertyChanged(nameof(EnableBoard420mA)); } }
        }

        /// <summary>
        /// The interpolation set is nine float-kind objects: four LO and four HI values for sA to
        /// sD, plus Interp_TH. Each is replaced on its own, so a caller that swaps the whole set
        /// raises nine separate notifications, in the order it assigns them.
        /// </summary>
        private WritableFloatTargetVariable _interp_sA_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sA_LO
        {
            get { return _interp_sA_LO; }
            set { if (value != _interp_sA_LO) { _interp_sA_LO = value; OnPropertyChanged(nameof(Interp_sA_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sB_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sB_LO
        {
            get { return _interp_sB_LO; }
            set { if (value != _interp_sB_LO) { _interp_sB_LO = value; OnPropertyChanged(nameof(Interp_sB_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sC_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sC_LO
        {
            get { return _interp_sC_LO; }
            set { if (value != _interp_sC_LO) { _interp_sC_LO = value; OnPropertyChanged(nameof(Interp_sC_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sD_LO = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sD_LO
        {
            get { return _interp_sD_LO; }
            set { if (value != _interp_sD_LO) { _interp_sD_LO = value; OnPropertyChanged(nameof(Interp_sD_LO)); } }
        }

        private WritableFloatTargetVariable _interp_sA_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sA_HI
        {
            get { return _interp_sA_HI; }
            set { if (value != _interp_sA_HI) { _interp_sA_HI = value; OnPropertyChanged(nameof(Interp_sA_HI)); } }
        }

        private WritableFloatTargetVariable _interp_sB_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sB_HI
        {
            get { return _interp_sB_HI; }
            set { if (value != _interp_sB_HI) { _interp_sB_HI = value; OnPropertyChanged(nameof(Interp_sB_HI)); } }
        }

        private WritableFloatTargetVariable _interp_sC_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sC_HI
        {
            get { return _interp_sC_HI; }
            set { if (value != _interp_sC_HI) { _interp_sC_HI = value; OnPropertyChanged(nameof(Interp_sC_HI)); } }
        }

        private WritableFloatTargetVariable _interp_sD_HI = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_sD_HI
        {
            get { return _interp_sD_HI; }
            set { if (value != _interp_sD_HI) { _interp_sD_HI = value; OnPropertyChanged(nameof(Interp_sD_HI)); } }
        }

        private WritableFloatTargetVariable _interp_TH = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable Interp_TH
        {
            get { return _interp_TH; }
            set { if (value != _interp_TH) { _interp_TH = value; OnPropertyChanged(nameof(Interp_TH)); } }
        }

        /// <summary>
        /// The Bluetooth name is string-kind, while the BT and RS485 on-intervals are enum-kind.
        /// Changing one interval leaves the other as it is.
        /// </summary>
        private WritableStringTargetVariable _bTDeviceName = new WritableStringTargetVariable();
        public WritableStringTargetVariable BTDeviceName
        {
            get { return _bTDeviceName; }
            set { if (value != _bTDeviceName) { _bTDeviceName = value; OnPropertyChanged(nameof(BTDeviceName)); } }
        }

        private WritableEnumTargetVariable _bTOnInterval = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable BTOnInterval
        {
            get { return _bTOnInterval; }
            set { if (value != _bTOnInterval) { _bTOnInterval = value; OnPropertyChanged(nameof(BTOnInterval)); } }
        }

        private WritableEnumTargetVariable _rS485OnInterval = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable RS485OnInterval
        {
            get { return _rS485OnInterval; }
            set { if (value != _rS485OnInterval) { _rS485OnInterval = value; OnPropertyChanged(nameof(RS485OnInterval)); } }
        }

        /// <summary>
        /// PressureMeasurePeriod is byte-kind. Gain and offset follow as two separate float
        /// objects, so replacing one keeps the other's current object.
        /// </summary>
        private WritableByteTargetVariable _pressureMeasurePeriod = new WritableByteTargetVariable();
        public WritableByteTargetVariable PressureMeasurePeriod
        {
            get { return _pressureMeasurePeriod; }
            set { if (value != _pressureMeasurePeriod) { _pressureMeasurePeriod = value; OnPropertyChanged(nameof(PressureMeasurePeriod)); } }
        }

        private WritableFloatTargetVariable _pressProbeCalGain = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable PressProbeCalGain
        {
            get { return _pressProbeCalGain; }
            set { if (value != _pressProbeCalGain) { _pressProbeCalGain = value; OnPropertyChanged(nameof(PressProbeCalGain)); } }
        }

        private WritableFloatTargetVariable _pressProbeCalOffset = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable PressProbeCalOffset
        {
            get { return _pressProbeCalOffset; }
            set { if (value != _pressProbeCalOffset) { _pressProbeCalOffset = value; OnPropertyChanged(nameof(PressProbeCalOffset)); } }
        }

        /// <summary>
        /// EnableBoardBTRS485, SensorIsInsertion and GSM_IsInstalled are enum-kind. GSM_CfgTimeout
        /// is byte-kind and BTConnTimeout is enum-kind, so each kind must be matched when an object
        /// is handed over.
        /// </summary>
        private WritableEnumTargetVariable _enableBoardBTRS485 = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable EnableBoardBTRS485
        {
            get { return _enableBoardBTRS485; }
            set { if (value != _enableBoardBTRS485) { _enableBoardBTRS485 = value; OnPropertyChanged(nameof(EnableBoardBTRS485)); } }
        }

        private WritableEnumTargetVariable _sensorIsInsertion = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable SensorIsInsertion
        {
            get { return _sensorIsInsertion; }
            set { if (value != _sensorIsInsertion) { _sensorIsInsertion = value; OnPropertyChanged(nameof(SensorIsInsertion)); } }
        }

        private WritableEnumTargetVariable _gSM_IsInstalled = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable GSM_IsInstalled
        {
            get { return _gSM_IsInstalled; }
            set { if (value != _gSM_IsInstalled) { _gSM_IsInstalled = value; OnPropertyChanged(nameof(GSM_IsInstalled)); } }
        }

        private WritableByteTargetVariable _gSM_CfgTimeout = new WritableByteTargetVariable();
        public WritableByteTargetVariable GSM_CfgTimeout
        {
            get { return _gSM_CfgTimeout; }
            set { if (value != _gSM_CfgTimeout) { _gSM_CfgTimeout = value; OnPropertyChanged(nameof(GSM_CfgTimeout)); } }
        }

        private WritableEnumTargetVariable _bTConnTimeout = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable BTConnTimeout
        {
            get { return _bTConnTimeout; }
            set { if (value != _bTConnTimeout) { _bTConnTimeout = value; OnPropertyChanged(nameof(BTConnTimeout)); } }
        }

        /// <summary>
        /// DetectPowerInterruption is enum-kind. The lost-data values after it are separate
        /// objects, so this class does not change them when this one is replaced.
        /// </summary>
        private WritableEnumTargetVariable _detectPowerInterruption = new WritableEnumTargetVariable();
        public WritableEnumTargetVariable DetectPowerInterruption
        {
            get { return _detectPowerInterruption; }
            set { if (value != _detectPowerInterruption) { _detectPowerInterruption = value; OnPropertyChanged(nameof(DetectPowerInterruption)); } }
        }

        /// <summary>
        /// The lost-data group mixes kinds. The totals are float, the event counter is UInt16, and
        /// the two date-time values use the data kind. LostDurationTime is UInt32-kind while
        /// CurrentDurationTime is UInt16-kind, so an object handed over must match each property's
        /// own declared type.
        /// </summary>
        private WritableFloatTargetVariable _lostTotalizerTot = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable LostTotalizerTot
        {
            get { return _lostTotalizerTot; }
            set { if (value != _lostTotalizerTot) { _lostTotalizerTot = value; OnPropertyChanged(nameof(LostTotalizerTot)); } }
        }

        private WritableDataTargetVariable _firstDataLostDateTimeStr = new WritableDataTargetVariable();
        public WritableDataTargetVariable FirstDataLostDateTimeStr
        {
            get { return _firstDataLostDateTimeStr; }
            set { if (value != _firstDataLostDateTimeStr) { _firstDataLostDateTimeStr = value; OnPropertyChanged(nameof(FirstDataLostDateTimeStr)); } }
        }

        private WritableUInt16TargetVariable _lostEventsCounter = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable LostEventsCounter
        {
            get { return _lostEventsCounter; }
            set { if (value != _lostEventsCounter) { _lostEventsCounter = value; OnPropertyChanged(nameof(LostEventsCounter)); } }
        }

        private WritableUInt32TargetVariable _lostDurationTime = new WritableUInt32TargetVariable();
        public WritableUInt32TargetVariable LostDurationTime
        {
            get { return _lostDurationTime; }
            set { if (value != _lostDurationTime) { _lostDurationTime = value; OnPropertyChanged(nameof(LostDurationTime)); } }
        }

        private WritableFloatTargetVariable _lostTotalizerCurrent = new WritableFloatTargetVariable();
        public WritableFloatTargetVariable LostTotalizerCurrent
        {
            get { return _lostTotalizerCurrent; }
            set { if (value != _lostTotalizerCurrent) { _lostTotalizerCurrent = value; OnPropertyChanged(nameof(LostTotalizerCurrent)); } }
        }

        private WritableDataTargetVariable _currentDataLostDateTimeStr = new WritableDataTargetVariable();
        public WritableDataTargetVariable CurrentDataLostDateTimeStr
        {
            get { return _currentDataLostDateTimeStr; }
            set { if (value != _currentDataLostDateTimeStr) { _currentDataLostDateTimeStr = value; OnPropertyChanged(nameof(CurrentDataLostDateTimeStr)); } }
        }

        /// <summary>
        /// CurrentDurationTime is the last property. Init below ends by resetting it, which keeps
        /// its list in the same order as these declarations.
        /// </summary>
        private WritableUInt16TargetVariable _currentDurationTime = new WritableUInt16TargetVariable();
        public WritableUInt16TargetVariable CurrentDurationTime
        {
            get { return _currentDurationTime; }
            set { if (value != _currentDurationTime) { _currentDurationTime = value; OnPropertyChanged(nameof(CurrentDurationTime)); } }
        }

        /// <summary>
        /// Back to the disconnected state: every parameter is a new, empty object.
        /// </summary>
        public void Init()
        {
            // Each line goes through the public setter, so the new object is stored and
            // OnPropertyChanged fires for that property. A fresh instance is never the same
            // reference as the old one, so under reference comparison none of these lines is
            // skipped. The 55 assignments follow the declaration order and cover each property
            // above, so a property added later needs its own line here or it keeps its old object
            // across a reset.
            FlowrateTechUnit = new WritableByteTargetVariable();
            FlowrateTimeBase = new WritableEnumTargetVariable();
            FlowrateNdigit = new WritableByteTargetVariable();
            FlowrateFullscale = new WritableByteTargetVariable();
            AccumulatorsTechUnit = new WritableEnumTargetVariable();
            AccumulatorNdigit = new WritableByteTargetVariable();
            PlogTime = new WritableByteTargetVariable();
            SensorDiameter = new WritableUInt16TargetVariable();
            CustomInfoEnable = new WritableByteTargetVariable();
            DeviceName = new WritableStringTargetVariable();
            CustomDeviceName = new WritableStringTargetVariable();
            ConverterId = new WritableStringTargetVariable();
            CustomConvID = new WritableStringTargetVariable();
            SensorModel = new WritableStringTargetVariable();
            CustomSensorModel = new WritableStringTargetVariable();
            SensorId = new WritableStringTargetVariable();
            CustomSensorId = new WritableStringTargetVariable();
            KaRatio = new WritableFloatTargetVariable();
            CalibrationDate = new WritableStringTargetVariable();
            PulseLength = new WritableUInt16TargetVariable();
            PulseOutputTechUnit = new WritableEnumTargetVariable();
            PulseOutputVolume = new WritableUInt16TargetVariable();
            // The old password object is not cleared, only dropped from this class, so code that
            // still holds it keeps its old contents. The same holds for every object replaced in
            // Init.
            Password = new WritableUInt32TargetVariable();
            EmptyPipeCfg = new WritableEnumTargetVariable();
            EnergyOption = new WritableEnumTargetVariable();
            PressureOption = new WritableEnumTargetVariable();
            EnableBoard420mA = new WritableByteTargetVariable();
            Interp_sA_LO = new WritableFloatTargetVariable();
            Interp_sB_LO = new WritableFloatTargetVariable();
            Interp_sC_LO = new WritableFloatTargetVariable();
            Interp_sD_LO = new WritableFloatTargetVariable();
            Interp_sA_HI = new WritableFloatTargetVariable();
            Interp_sB_HI = new WritableFloatTargetVariable();
            Interp_sC_HI = new WritableFloatTargetVariable();
            Interp_sD_HI = new WritableFloatTargetVariable();
            Interp_TH = new WritableFloatTargetVariable();
            BTDeviceName = new WritableStringTargetVariable();
            BTOnInterval = new WritableEnumTargetVariable();
            RS485OnInterval = new WritableEnumTargetVariable();
            PressureMeasurePeriod = new WritableByteTargetVariable();
            PressProbeCalGain = new WritableFloatTargetVariable();
            PressProbeCalOffset = new WritableFloatTargetVariable();
            EnableBoardBTRS485 = new WritableEnumTargetVariable();
            SensorIsInsertion = new WritableEnumTargetVariable();
            GSM_IsInstalled = new WritableEnumTargetVariable();
            GSM_CfgTimeout = new WritableByteTargetVariable();
            BTConnTimeout = new WritableEnumTargetVariable();
            DetectPowerInterruption = new WritableEnumTargetVariable();
            LostTotalizerTot = new WritableFloatTargetVariable();
            FirstDataLostDateTimeStr = new WritableDataTargetVariable();
            LostEventsCounter = new WritableUInt16TargetVariable();
            LostDurationTime = new WritableUInt32TargetVariable();
            LostTotalizerCurrent = new WritableFloatTargetVariable();
            CurrentDataLostDateTimeStr = new WritableDataTargetVariable();
            // After this line every property holds a new, empty object. That is the same state as
            // a freshly built instance, except that the Instance object itself is unchanged, so
            // existing holders of it see the reset.
            CurrentDurationTime = new WritableUInt16TargetVariable();
        }
    }
}
