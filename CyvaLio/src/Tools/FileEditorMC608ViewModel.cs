/*
 * Keeps an editable copy of the MC608 converter's settings for a WPF form and moves it between the
 * shared device object, XML configuration files and an upload request. InitLocParams copies values
 * out of the MC608 singleton. UpdateRegisters copies them back just before StartUploadingShow sets
 * an upload request on the shared ConnectionManager, and the later Success or Fail status from
 * that object drives a timed status bar. Saving turns the fields into a list of SaveParam records,
 * headed by a marker record, and writes it with XmlSerializer; opening reads that list back and
 * matches records by name. A one-second dispatcher timer keeps the visibility, line-frequency and
 * alarm fields consistent with the edited values, while OpenedFileName and UploadFile decide where
 * the next Save writes.
 */
using CyvaLio.Modbus;
using CyvaLio.Utility;
using PelneTia;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using UniversalConnect.Memory;

namespace CyvaLio.Tools
{
    /// <summary>
    /// View model of File Editor
    /// </summary>
    public class FileEditorMC608ViewModel : ObservableObject
    {
        #region Property
        /// <summary>
        /// Fires once a second on the UI dispatcher and re-derives the dependent fields.
        /// DispatcherTimer ticks run on the same thread as the bindings, so a tick never
        /// interleaves with a property update made by the form.
        /// </summary>
        private DispatcherTimer LocParamsUpdateTimer;

        private ushort _flowUnit;
        private ushort _flowTimebase;
        /// <summary>
        /// Copied from the device and written back on upload, but BuildSaveList does not include
        /// it, so a cfg file never carries it.
        /// </summary>
        private float _flowrateFullScale;
        private ushort _accUnit;
        private string _accView;
        private byte _accViewUnit;
        private float _kaRatio;
        private ushort _sensorDiameter;
        /// <summary>
        /// Held as the text the device object provides; it is neither written back by
        /// UpdateRegisters nor stored in a cfg file.
        /// </summary>
        private string _calibrationDate;

        private ushort _pulseLength;
        private ushort _pulseOutputTechUnit;
        private float _pulseOutputVolume;
        private float _fsFrequencyOut;

        private ushort _progInConfig;
        /// <summary>
        /// ProgOutConfig alone decides whether the programmable-input box or the batching panel is
        /// shown; see UpdateProgInOut.
        /// </summary>
        private ushort _progOutConfig;        
        private Visibility _progInBoxVisibility;

        private Visibility _batchingVisibility;
        private float _batchingVolumeSet;
        private ushort _batchingVolumeUT;
        /// <summary>
        /// Text form of BatchingVolumeUT, moved to and from the device together with the number;
        /// neither form is stored in a cfg file.
        /// </summary>
        private string _batchingVolumeUTValAsString;

        private ushort _displayLcdContrast;
        private ushort _displayLcdBacklight;
        private ushort _displayLcdBacklightTimeout;
        private ushort _displayLanguage;

        private ushort _deviceAutoPowerOff;

        /// <summary>
        /// The two alarm values also encode the enabled state: UpdateAlarms stores 255 in a value
        /// whenever its Enabled flag is off.
        /// </summary>
        private ushort _alarmsMinFlow;
        private bool _alarmsMinFlowEnabled;
        private Visibility _alarmsMinFlowVisibility;
        private ushort _alarmsMaxFlow;
        private bool _alarmsMaxFlowEnabled;
        private Visibility _alarmsMaxFlowVisibility;

        /// <summary>
        /// Filter settings pass straight through: copied in, saved, loaded and written back, with
        /// no derived fields depending on them.
        /// </summary>
        private ushort _filterPeakCut;
        private ushort _filterCutOff;
        private ushort _filterBypass;
        private ushort _filterAverage;
        private ushort _filterDamping;

        private ushort _deviceLineFrequency;
        /// <summary>
        /// The 50 Hz and 60 Hz flags mirror _deviceLineFrequency as two exclusive options; each
        /// setter clears the other flag when it turns on.
        /// </summary>
        private bool _deviceLine50Hz;
        private bool _deviceLine60Hz;
        private MB_Params.MB_UInt32Param _logLastRow;
        private ushort _logLineInterval;

        /// <summary>
        /// UploadButtonEnabled only ever becomes true inside this class when CommResources.AppMode
        /// is set, after a download, an open or a successful save.
        /// </summary>
        private bool _uploadButtonEnabled;
        /// <summary>
        /// Full path of the file last opened or saved; the plain Save writes here before falling
        /// back to ConfFolder plus the bare name.
        /// </summary>
        private string _uploadFile;
        /// <summary>
        /// Bare name after the last backslash, and also the switch for the plain Save: null means
        /// the next Save builds a default name and opens a dialog.
        /// </summary>
        private string _openedFileName;

        /// <summary>
        /// Tag stored in each SaveParam.Type. XmlSerializer writes an enum by member name, so
        /// renaming a member stops files already written from deserializing, even though
        /// LoadParametersFromFile never reads the tag.
        /// </summary>
        public enum MBRegType
        {
            MB_FloatParam,
            MB_RegisterParam,    // Type: 16 bit param
            MB_UInt32Param,      // Type: UInt32 param
            MB_Int32Param,       // Type: Int32 param
            MB_StringaParam,     // Type: String param
        }

        /// <summary>
        /// One record of a cfg file. XmlSerializer needs the public parameterless constructor and
        /// read-write properties, and each property becomes a child element of the same name.
        /// Address and AddressEnd are copied from the device's register info when saving but are
        /// not read back when loading.
        /// </summary>
        public class SaveParam
        {
            public string Name { get; set; }            
            public MBRegType Type { get; set; }
            public string ValAsString { get; set; }
            public ushort Address { get; set; }
            public ushort AddressEnd { get; set; }
        }

        /// <summary>
        /// Replaced with a new list by BuildSaveList right before each serialization, so it only
        /// reflects the field values at the moment of saving.
        /// </summary>
        private List<SaveParam> SaveParamsList = new List<SaveParam>();
        #endregion

        #region Private Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public FileEditorMC608ViewModel()
        {
            // The Upload and Save flags stay off until settings arrive from the device or from a file.
            // This window's Save buttons do not follow the flags: it has no control to download or
            // open settings, so its form starts blank and is saved as edited.
            UploadButtonEnabled = false;
            CommResources.SaveFileBtnIsEnabled = false;
            OpenedFileName = null;

            // The status bar stays collapsed until StartUploadingShow makes it visible.
            UploadBarVisibility = Visibility.Collapsed;

            // Lets the Success or Fail status that ConnectionManager reports after an upload reach
            // Connection_PropertyChanged and the status bar.
            Connection.PropertyChanged += Connection_PropertyChanged;

            // The timer starts at once, before any settings are loaded. With all fields at zero
            // the first tick shows the input box, collapses batching, leaves both line flags off
            // and stores 255 in both alarm values, because both Enabled flags start false.
            LocParamsUpdateTimer = new DispatcherTimer();
            LocParamsUpdateTimer.Tick += LocParamsUpdateTimer_Tick;
            LocParamsUpdateTimer.Interval = new TimeSpan(0, 0, 1);
            LocParamsUpdateTimer.Start();
        }

        /// <summary>
        /// Runs the three consistency passes. Each pass only assigns through setters that skip
        /// unchanged values, so a tick that finds nothing to change raises no notifications.
        /// </summary>
        private void LocParamsUpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateProgInOut();
            UpdateLineFrequency();
            UpdateAlarms();
        }

        /// <summary>
        /// Init local parameters when new settings are downloaded
        /// </summary>
        private void InitLocParams()
        {
            // Reads whatever the MC608 singleton currently holds. Every assignment goes through a
            // property setter, so the form is notified field by field as values change.
            FlowUnit = MC608_Device.FlowUnit.Value;
            FlowTimebase = MC608_Device.FlowTimebase.Value;
            FlowrateFullScale = MC608_Device.FlowrateFullScale.Value;

            ACCUnit = MC608_Device.ACCUnit.Value;
            AccView = MC608_Device.AccView;
            AccViewUnit = MC608_Device.AccViewUnit;
            // KaRatio, SensorDiameter and CalibrationDate are read here for display, but
            // UpdateRegisters does not write them back and BuildSaveList leaves them out of the
            // file.
            KaRatio = MC608_Device.KaRatio.Value;
            SensorDiameter = MC608_Device.SensorDiameter.Value;
            CalibrationDate = MC608_Device.CalibrationDate.Value;

            PulseLength = MC608_Device.PulseLength.Value;
            PulseOutputTechUnit = MC608_Device.PulseOutputTechUnit.Value;
            PulseOutputVolume = MC608_Device.PulseOutputVolume.Value;
            FSFrequencyOut = MC608_Device.FSFrequencyOut.Value;

            ProgInConfig = MC608_Device.ProgInConfig.Value;
            ProgOutConfig = MC608_Device.ProgOutConfig.Value;

            BatchingVolumeSet = MC608_Device.BatchingVolumeSet.Value;
            BatchingVolumeUT = MC608_Device.BatchingVolumeUT.Value;
            // The batching unit is taken both as a number and as the device's text for it;
            // UpdateRegisters writes both back so they stay paired.
            BatchingVolumeUTValAsString = MC608_Device.BatchingVolumeUT.ValAsString;

            DisplayLcdContrast = MC608_Device.DisplayLcdContrast.Value;
            DisplayLcdBacklight = MC608_Device.DisplayLcdBacklight.Value;
            DisplayLcdBacklightTimeout = MC608_Device.DisplayLcdBacklightTimeout.Value;
            DisplayLanguage = MC608_Device.DisplayLanguage.Value;

            DeviceAutoPowerOff = MC608_Device.DeviceAutoPowerOff.Value;

            AlarmsMinFlow = MC608_Device.AlarmsMinFlow.Value;
            // The Enabled flags come straight from the device object and are set before
            // UpdateAlarms runs below, so the loaded alarm values are judged against them.
            AlarmsMinFlowEnabled = MC608_Device.AlarmsMinFlowEnabled;
            AlarmsMaxFlow = MC608_Device.AlarmsMaxFlow.Value;
            AlarmsMaxFlowEnabled = MC608_Device.AlarmsMaxFlowEnabled;

            FilterPeakCut = MC608_Device.FilterPeakCut.Value;
            FilterCutOff = MC608_Device.FilterCutOff.Value;
            FilterBypass = MC608_Device.FilterBypass.Value;
            FilterAverage = MC608_Device.FilterAverage.Value;
            FilterDamping = MC608_Device.FilterDamping.Value;

            DeviceLineFrequency = MC608_Device.DeviceLineFrequency.Value;
            LogLineInterval = MC608_Device.LogLineInterval.Value;

            // Derived fields are refreshed immediately instead of waiting up to a second for the
            // timer. For example, a loaded alarm value of 255 with its Enabled flag set becomes 5
            // here.
            UpdateProgInOut();
            UpdateLineFrequency();
            UpdateAlarms();

            CommResources.SaveFileBtnIsEnabled = true;
        }

        /// <summary>
        /// Update converter's register with new values
        /// </summary>
        private void UpdateRegisters()
        {
            // Pushes the form's fields into the MC608 singleton. UploadParamsMC608 calls it just
            // before requesting the upload, so the upload carries these values. Members that are
            // not assigned here keep whatever the device object already holds.
            MC608_Device.FlowUnit.Value = FlowUnit;
            MC608_Device.FlowTimebase.Value = FlowTimebase;
            MC608_Device.FlowrateFullScale.Value = FlowrateFullScale;

            MC608_Device.ACCUnit.Value = ACCUnit;
            // AccView and AccViewUnit are assigned directly on the device object rather than
            // through a Value member like the register parameters.
            MC608_Device.AccView = AccView;
            MC608_Device.AccViewUnit = AccViewUnit;

            MC608_Device.PulseLength.Value = PulseLength;
            MC608_Device.PulseOutputTechUnit.Value = PulseOutputTechUnit;
            MC608_Device.PulseOutputVolume.Value = PulseOutputVolume;
            MC608_Device.FSFrequencyOut.Value = FSFrequencyOut;

            MC608_Device.ProgInConfig.Value = ProgInConfig;
            MC608_Device.ProgOutConfig.Value = ProgOutConfig;

            MC608_Device.BatchingVolumeSet.Value = BatchingVolumeSet;
            MC608_Device.BatchingVolumeUT.Value = BatchingVolumeUT;
            MC608_Device.BatchingVolumeUT.ValAsString = BatchingVolumeUTValAsString;

            MC608_Device.DisplayLcdContrast.Value = DisplayLcdContrast;
            MC608_Device.DisplayLcdBacklight.Value = DisplayLcdBacklight;
            MC608_Device.DisplayLcdBacklightTimeout.Value = DisplayLcdBacklightTimeout;
            MC608_Device.DisplayLanguage.Value = DisplayLanguage;

            MC608_Device.DeviceAutoPowerOff.Value = DeviceAutoPowerOff;

            MC608_Device.AlarmsMinFlow.Value = AlarmsMinFlow;
            // A disabled alarm reaches the device with value 255 beside its false flag, because
            // UpdateAlarms forces that value while the flag is off.
            MC608_Device.AlarmsMinFlowEnabled = AlarmsMinFlowEnabled;
            MC608_Device.AlarmsMaxFlow.Value = AlarmsMaxFlow;
            MC608_Device.AlarmsMaxFlowEnabled = AlarmsMaxFlowEnabled;

            MC608_Device.FilterPeakCut.Value = FilterPeakCut;
            MC608_Device.FilterCutOff.Value = FilterCutOff;
            MC608_Device.FilterBypass.Value = FilterBypass;
            MC608_Device.FilterAverage.Value = FilterAverage;
            MC608_Device.FilterDamping.Value = FilterDamping;

            MC608_Device.DeviceLineFrequency.Value = DeviceLineFrequency;
            MC608_Device.LogLineInterval.Value = LogLineInterval;
        }

        /// <summary>
        /// Chooses the panels from ProgOutConfig alone. With 5 the input box is Hidden, which keeps
        /// its layout space, and the batching panel shows. Any other value, including 0 before
        /// loading, shows the input box and Collapses batching so it takes no space. Changing
        /// ProgOutConfig takes effect on the next tick or the next InitLocParams call.
        /// </summary>
        private void UpdateProgInOut()
        {
            if (ProgOutConfig == 5)                                                                 // If Programmable OUTPUT == RECEIPT (TOTALIZER) - set Programmable INPUT to HIDDEN... 
            {
                ProgInBoxVisibility = Visibility.Hidden;
                BatchingVisibility = Visibility.Visible;
            }
            else
            {
                ProgInBoxVisibility = Visibility.Visible;
                BatchingVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Keeps DeviceLineFrequency and the two exclusive flags in step. A value of 50 or 60 first
        /// selects its flag, whose setter clears the other one; then whichever flag is set writes
        /// its number back. Example: a file loads 60 while the 50 flag is on, so DeviceLine60Hz
        /// turns true, DeviceLine50Hz false, and the value stays 60. Any other value is replaced by
        /// the number of the flag already set, or left alone if neither flag is set.
        /// </summary>
        private void UpdateLineFrequency()
        {
            if (DeviceLineFrequency == 50)
            {
                DeviceLine50Hz = true;
            }

            if (DeviceLineFrequency == 60)
            {
                DeviceLine60Hz = true;
            }

            // These write-backs run after the value checks, so a flag just chosen from the value
            // only writes the same number back and raises nothing.
            if (DeviceLine50Hz)
            {
                DeviceLineFrequency = 50;
            }


            if (DeviceLine60Hz)
            {
                DeviceLineFrequency = 60;
            }
        }

        /// <summary>
        /// Applies one rule to both flow alarms. A disabled alarm is hidden and its value is forced
        /// to 255. An enabled alarm is shown and, if it still holds 255, restarts at 5. Example:
        /// with Min at 20, turning it off stores 255 on the next pass, and turning it on again
        /// gives 5, not 20. The file and the upload take the value as it stands, so a disabled
        /// alarm normally travels as 255.
        /// </summary>
        private void UpdateAlarms()
        {
            if (AlarmsMinFlowEnabled)
            {
                AlarmsMinFlowVisibility = Visibility.Visible;

                // 255 is the value this method stores for a disabled alarm, so an enabled alarm is
                // moved off it to 5.
                if (AlarmsMinFlow == 255)
                {
                    AlarmsMinFlow = 5;
                }
            }
            else
            {
                AlarmsMinFlowVisibility = Visibility.Hidden;
                // Reassigned on every tick while the flag is off, so any other value put here is
                // replaced within a second.
                AlarmsMinFlow = 255;
            }

            if (AlarmsMaxFlowEnabled)
            {
                AlarmsMaxFlowVisibility = Visibility.Visible;

                if (AlarmsMaxFlow == 255)
                {
                    // Same restart value as the minimum alarm.
                    AlarmsMaxFlow = 5;
                }
            }
            else
            {
                AlarmsMaxFlowVisibility = Visibility.Hidden;
                AlarmsMaxFlow = 255;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each settings property follows one pattern: the setter stores the value and raises
        /// PropertyChanged only when it differs, so the timer's repeated assignments stay silent
        /// and two-way bindings do not echo back and forth.
        /// </summary>
        public ushort FlowUnit
        {
            get => _flowUnit;
            set
            {
                if (value != _flowUnit)
                {
                    _flowUnit = value;
                    OnPropertyChanged(nameof(FlowUnit));
                }
            }
        }

        public ushort FlowTimebase
        {
            get => _flowTimebase;
            set
            {
                if (value != _flowTimebase)
                {
                    _flowTimebase = value;
                    OnPropertyChanged(nameof(FlowTimebase));
                }
            }
        }

        /// <summary>
        /// Exact float comparison: any different value counts as a change, and because NaN never
        /// equals itself, assigning NaN raises a notification every time.
        /// </summary>
        public float FlowrateFullScale
        {
            get => _flowrateFullScale;
            set
            {
                if (value != _flowrateFullScale)
                {
                    _flowrateFullScale = value;
                    OnPropertyChanged(nameof(FlowrateFullScale));
                }
            }
        }

        public ushort ACCUnit
        {
            get => _accUnit;
            set
            {
                if (value != _accUnit)
                {
                    _accUnit = value;
                    OnPropertyChanged(nameof(ACCUnit));
                }
            }
        }

        /// <summary>
        /// String comparison is ordinal by value, and null differs from the empty string, so
        /// switching between the two raises a change.
        /// </summary>
        public string AccView
        {
            get => _accView;
            set
            {
                if (value != _accView)
                {
                    _accView = value;
                    OnPropertyChanged(nameof(AccView));
                }
            }
        }

        /// <summary>
        /// A byte, unlike the ushort register fields; it is copied to and from the device but not
        /// stored in a cfg file.
        /// </summary>
        public byte AccViewUnit
        {
            get => _accViewUnit;
            set
            {
                if (value != _accViewUnit)
                {
                    _accViewUnit = value;
                    OnPropertyChanged(nameof(AccViewUnit));
                }
            }
        }

        public float KaRatio
        {
            get => _kaRatio;
            set
            {
                if (value != _kaRatio)
                {
                    _kaRatio = value;
                    OnPropertyChanged(nameof(KaRatio));
                }
            }
        }

        public ushort SensorDiameter
        {
            get => _sensorDiameter;
            set
            {
                if (value != _sensorDiameter)
                {
                    _sensorDiameter = value;
                    OnPropertyChanged(nameof(SensorDiameter));
                }
            }
        }

        public string CalibrationDate
        {
            get => _calibrationDate;
            set
            {
                if (value != _calibrationDate)
                {
                    _calibrationDate = value;
                    OnPropertyChanged(nameof(CalibrationDate));
                }
            }
        }

        public ushort PulseLength
        {
            get => _pulseLength;
            set
            {
                if (value != _pulseLength)
                {
                    _pulseLength = value;
                    OnPropertyChanged(nameof(PulseLength));
                }
            }
        }

        public ushort PulseOutputTechUnit
        {
            get => _pulseOutputTechUnit;
            set
            {
                if (value != _pulseOutputTechUnit)
                {
                    _pulseOutputTechUnit = value;
                    OnPropertyChanged(nameof(PulseOutputTechUnit));
                }
            }
        }

        public float PulseOutputVolume
        {
            get => _pulseOutputVolume;
            set
            {
                if (value != _pulseOutputVolume)
                {
                    _pulseOutputVolume = value;
                    OnPropertyChanged(nameof(PulseOutputVolume));
                }
            }
        }

        public float FSFrequencyOut
        {
            get => _fsFrequencyOut;
            set
            {
                if (value != _fsFrequencyOut)
                {
                    _fsFrequencyOut = value;
                    OnPropertyChanged(nameof(FSFrequencyOut));
                }
            }
        }

        public ushort ProgInConfig
        {
            get => _progInConfig;
            set
            {
                if (value != _progInConfig)
                {
                    _progInConfig = value;
                    OnPropertyChanged(nameof(ProgInConfig));
                }
            }
        }

        /// <summary>
        /// Changing this does not switch panels immediately; UpdateProgInOut picks it up on the
        /// next tick.
        /// </summary>
        public ushort ProgOutConfig
        {
            get => _progOutConfig;
            set
            {
                if (value != _progOutConfig)
                {
                    _progOutConfig = value;
                    OnPropertyChanged(nameof(ProgOutConfig));
                }
            }
        }

        public Visibility ProgInBoxVisibility
        {
            get => _progInBoxVisibility;
            set
            {
                if (value != _progInBoxVisibility)
                {
                    _progInBoxVisibility = value;
                    OnPropertyChanged(nameof(ProgInBoxVisibility));
                }
            }
        }

        public Visibility BatchingVisibility
        {
            get => _batchingVisibility;
            set
            {
                if (value != _batchingVisibility)
                {
                    _batchingVisibility = value;
                    OnPropertyChanged(nameof(BatchingVisibility));
                }
            }
        }


        public float BatchingVolumeSet
        {
            get => _batchingVolumeSet;
            set
            {
                if (value != _batchingVolumeSet)
                {
                    _batchingVolumeSet = value;
                    OnPropertyChanged(nameof(BatchingVolumeSet));
                }
            }
        }

        /// <summary>
        /// Copied to and from the device with its text form in BatchingVolumeUTValAsString; not
        /// part of the saved records.
        /// </summary>
        public ushort BatchingVolumeUT
        {
            get => _batchingVolumeUT;
            set
            {
                if (value != _batchingVolumeUT)
                {
                    _batchingVolumeUT = value;
                    OnPropertyChanged(nameof(BatchingVolumeUT));
                }
            }
        }

        public string BatchingVolumeUTValAsString
        {
            get => _batchingVolumeUTValAsString;
            set
            {
                if (value != _batchingVolumeUTValAsString)
                {
                    _batchingVolumeUTValAsString = value;
                    OnPropertyChanged(nameof(BatchingVolumeUTValAsString));
                }
            }
        }

        public ushort DisplayLcdContrast
        {
            get => _displayLcdContrast;
            set
            {
                if (value != _displayLcdContrast)
                {
                    _displayLcdContrast = value;
                    OnPropertyChanged(nameof(DisplayLcdContrast));
                }
            }
        }

        public ushort DisplayLcdBacklight
        {
            get => _displayLcdBacklight;
            set
            {
                if (value != _displayLcdBacklight)
                {
                    _displayLcdBacklight = value;
                    OnPropertyChanged(nameof(DisplayLcdBacklight));
                }
            }
        }

        public ushort DisplayLcdBacklightTimeout
        {
            get => _displayLcdBacklightTimeout;
            set
            {
                if (value != _displayLcdBacklightTimeout)
                {
                    _displayLcdBacklightTimeout = value;
                    OnPropertyChanged(nameof(DisplayLcdBacklightTimeout));
                }
            }
        }

        public ushort DisplayLanguage
        {
            get => _displayLanguage;
            set
            {
                if (value != _displayLanguage)
                {
                    _displayLanguage = value;
                    OnPropertyChanged(nameof(DisplayLanguage));
                }
            }
        }

        public ushort DeviceAutoPowerOff
        {
            get => _deviceAutoPowerOff;
            set
            {
                if (value != _deviceAutoPowerOff)
                {
                    _deviceAutoPowerOff = value;
                    OnPropertyChanged(nameof(DeviceAutoPowerOff));
                }
            }
        }

        /// <summary>
        /// Once UpdateAlarms has run this holds 255 whenever AlarmsMinFlowEnabled is off;
        /// LoadParametersFromFile may set any number, which the next pass reconciles with the
        /// current flag.
        /// </summary>
        public ushort AlarmsMinFlow
        {
            get => _alarmsMinFlow;
            set
            {
                if (value != _alarmsMinFlow)
                {
                    _alarmsMinFlow = value;
                    OnPropertyChanged(nameof(AlarmsMinFlow));
                }
            }
        }

        /// <summary>
        /// Not among the saved records, so opening a file keeps the current flag, and UpdateAlarms
        /// decides on the next tick what happens to the loaded value.
        /// </summary>
        public bool AlarmsMinFlowEnabled
        {
            get => _alarmsMinFlowEnabled;
            set
            {
                if (value != _alarmsMinFlowEnabled)
                {
                    _alarmsMinFlowEnabled = value;
                    OnPropertyChanged(nameof(AlarmsMinFlowEnabled));
                }
            }
        }

        public Visibility AlarmsMinFlowVisibility
        {
            get => _alarmsMinFlowVisibility;
            set
            {
                if (value != _alarmsMinFlowVisibility)
                {
                    _alarmsMinFlowVisibility = value;
                    OnPropertyChanged(nameof(AlarmsMinFlowVisibility));
                }
            }
        }

        public ushort AlarmsMaxFlow
        {
            get => _alarmsMaxFlow;
            set
            {
                if (value != _alarmsMaxFlow)
                {
                    _alarmsMaxFlow = value;
                    OnPropertyChanged(nameof(AlarmsMaxFlow));
                }
            }
        }

        public bool AlarmsMaxFlowEnabled
        {
            get => _alarmsMaxFlowEnabled;
            set
            {
                if (value != _alarmsMaxFlowEnabled)
                {
                    _alarmsMaxFlowEnabled = value;
                    OnPropertyChanged(nameof(AlarmsMaxFlowEnabled));
                }
            }
        }

        public Visibility AlarmsMaxFlowVisibility
        {
            get => _alarmsMaxFlowVisibility;
            set
            {
                if (value != _alarmsMaxFlowVisibility)
                {
                    _alarmsMaxFlowVisibility = value;
                    OnPropertyChanged(nameof(AlarmsMaxFlowVisibility));
                }
            }
        }

        public ushort FilterPeakCut
        {
            get => _filterPeakCut;
            set
            {
                if (value != _filterPeakCut)
                {
                    _filterPeakCut = value;
                    OnPropertyChanged(nameof(FilterPeakCut));
                }
            }
        }

        public ushort FilterCutOff
        {
            get => _filterCutOff;
            set
            {
                if (value != _filterCutOff)
                {
                    _filterCutOff = value;
                    OnPropertyChanged(nameof(FilterCutOff));
                }
            }
        }

        public ushort FilterBypass
        {
            get => _filterBypass;
            set
            {
                if (value != _filterBypass)
                {
                    _filterBypass = value;
                    OnPropertyChanged(nameof(FilterBypass));
                }
            }
        }

        public ushort FilterAverage
        {
            get => _filterAverage;
            set
            {
                if (value != _filterAverage)
                {
                    _filterAverage = value;
                    OnPropertyChanged(nameof(FilterAverage));
                }
            }
        }

        public ushort FilterDamping
        {
            get => _filterDamping;
            set
            {
                if (value != _filterDamping)
                {
                    _filterDamping = value;
                    OnPropertyChanged(nameof(FilterDamping));
                }
            }
        }

        /// <summary>
        /// Setting only this number does not move the flags; UpdateLineFrequency aligns them on the
        /// next tick.
        /// </summary>
        public ushort DeviceLineFrequency
        {
            get => _deviceLineFrequency;
            set
            {
                if (value != _deviceLineFrequency)
                {
                    _deviceLineFrequency = value;
                    OnPropertyChanged(nameof(DeviceLineFrequency));
                }
            }
        }

        /// <summary>
        /// Turning this on first clears DeviceLine60Hz and then raises its own change, so listeners
        /// see the other flag drop before this one rises. Turning it off leaves the other flag
        /// alone, so both can be false at once.
        /// </summary>
        public bool DeviceLine50Hz
        {
            get => _deviceLine50Hz;
            set
            {
                if (value != _deviceLine50Hz)
                {
                    _deviceLine50Hz = value;
                    if (_deviceLine50Hz)
                    {
                        DeviceLine60Hz = false;
                    }

                    OnPropertyChanged(nameof(DeviceLine50Hz));
                }
            }
        }

        /// <summary>
        /// Mirror of DeviceLine50Hz. The nested call cannot bounce back, because each setter
        /// touches the other flag only when its own new value is true.
        /// </summary>
        public bool DeviceLine60Hz
        {
            get => _deviceLine60Hz;
            set
            {
                if (value != _deviceLine60Hz)
                {
                    _deviceLine60Hz = value;
                    if (_deviceLine60Hz)
                    {
                        DeviceLine50Hz = false;
                    }

                    OnPropertyChanged(nameof(DeviceLine60Hz));
                }
            }
        }

        public MB_Params.MB_UInt32Param LogLastRow
        {
            get => _logLastRow;
            set
            {
                if (value != _logLastRow)
                {
                    _logLastRow = value;
                    OnPropertyChanged(nameof(LogLastRow));
                }
            }
        }

        public ushort LogLineInterval
        {
            get => _logLineInterval;
            set
            {
                if (value != _logLineInterval)
                {
                    _logLineInterval = value;
                    OnPropertyChanged(nameof(LogLineInterval));
                }
            }
        }

        public bool UploadButtonEnabled
        {
            get => _uploadButtonEnabled;
            set
            {
                if (value != _uploadButtonEnabled)
                {
                    _uploadButtonEnabled = value;
                    OnPropertyChanged(nameof(UploadButtonEnabled));
                }
            }
        }

        /// <summary>
        /// Set by OpenFile and by each successful save; DownloadCfgFile leaves it unchanged.
        /// </summary>
        public string UploadFile
        {
            get => _uploadFile;
            set
            {
                if (value != _uploadFile)
                {
                    _uploadFile = value;
                    OnPropertyChanged(nameof(UploadFile));
                }
            }
        }

        /// <summary>
        /// Cleared by the constructor and DownloadCfgFile, and set to a generated name by the first
        /// branch of SaveCfgFile before its dialog is shown.
        /// </summary>
        public string OpenedFileName
        {
            get => _openedFileName;

            set
            {
                if (value != _openedFileName)
                {
                    _openedFileName = value;
                    OnPropertyChanged(nameof(OpenedFileName));
                }
            }
        }



        #endregion

        #region Commands

        // Commands for download cfg file to local parameter
        private ICommand _downloadFileCmd;
        /// <summary>
        /// Commands here are created lazily on first read and cached, so bindings get the same
        /// object each time; the command parameter is ignored.
        /// </summary>
        public ICommand DownloadFileCmd
        {
            get
            {
                if (_downloadFileCmd == null)
                {
                    _downloadFileCmd = new RelayCommand(param =>
                    {
                        DownloadCfgFile();
                    });
                }

                return _downloadFileCmd;
            }
        }

        /// <summary>
        /// Loads the form from the MC608 singleton. Clearing OpenedFileName first makes the next
        /// Save generate a fresh default name and open a dialog, and Save As stays disabled until
        /// such a Save succeeds. UploadFile is left as it was.
        /// </summary>
        private void DownloadCfgFile()
        {
            OpenedFileName = null;

            InitLocParams();

            CommResources.SaveFileAsBtnIsEnabled = false;

            if (CommResources.AppMode)                                                                      // AdvancedMode allows Upload button to be always enabled
            {
                UploadButtonEnabled = true;
            }
        }

        // Commands for saving local parameter to cfg file
        private ICommand _saveCfgFileCmd;
        /// <summary>
        /// Same lazy pattern; runs SaveCfgFile.
        /// </summary>
        public ICommand SaveCfgFileCmd
        {
            get
            {
                if (_saveCfgFileCmd == null)
                {
                    _saveCfgFileCmd = new RelayCommand(param =>
                    {
                        SaveCfgFile();
                    });
                }

                return _saveCfgFileCmd;
            }
        }

        /// <summary>
        /// Responsible for the SAVE action on FILE => if {initial name = null} => save as (begin saving process)
        /// else save into the last saved or open file  
        /// </summary>
        private void SaveCfgFile()
        {
            // Both branches share the same write steps: rebuild SaveParamsList, serialize it as
            // XML, then record the bare name and full path and enable Save As. The first branch
            // builds a default name and asks for a location, with a prompt before replacing an
            // existing file. The second overwrites the current file without asking.
            var saveCfgDialog = new SaveFileDialog();
            saveCfgDialog.InitialDirectory = CommonResources.Instance.ConfFolder;
            saveCfgDialog.OverwritePrompt = true;
            saveCfgDialog.DefaultExt = ".cfg";

            if (OpenedFileName == null)                                               // If SAVE is pushed first and no file has been chosen => Initial name is set
            {
                // The default name is ConverterID_ConverterModel_stamp.cfg, where the stamp is
                // year, month, day, hour on the 12-hour clock (01 to 12), minutes and seconds with
                // no separators. The name is stored before the dialog opens, so if the dialog is
                // cancelled it stays set and the next Save takes the second branch.
                OpenedFileName = String.Format("{0}_{1}_{2}.cfg", MC608_Device.ConverterID.ValAsString, MC608_Device.ConverterModel.ValAsString, DateTime.Now.ToString("yyyyMMddhhmmss"));

                // Removes every space by splitting on ' ' and joining the pieces; for example an
                // ID of "A 1" and a model of "B 2" give A1_B2_ followed by the stamp. Split always
                // returns at least one piece, so the length check passes every time, and the join
                // starts from null, which string concatenation treats as empty.
                string[] _siter = OpenedFileName.Split(' ');

                if (_siter.Length > 0)
                {
                    OpenedFileName = null;

                    foreach (string _si in _siter)
                    {
                        OpenedFileName = OpenedFileName + _si;
                    }
                }


                saveCfgDialog.FileName = OpenedFileName;
                saveCfgDialog.Filter = "Configuration file (*.cfg)|*.cfg|All files (*.*)|*.*";

                // ShowDialog returns a nullable bool; only an explicit true goes on, so a
                // cancelled dialog writes nothing.
                if (saveCfgDialog.ShowDialog() == true)
                {
                    string saveFileName = saveCfgDialog.FileName;


                    // The records are built only after a path is confirmed, from the field values
                    // at that moment.
                    BuildSaveList();

                    // XmlSerializer writes the list under an ArrayOfSaveParam root with one
                    // SaveParam element per record, which is the layout LoadParametersFromFile
                    // reads back.
                    var serializer = new XmlSerializer(typeof(List<SaveParam>));
                    try
                    {
                        // StreamWriter creates the file or truncates an existing one. A path or
                        // access error here, or a serialization error, goes to the catch, so the
                        // success message and the name and path updates below are skipped.
                        TextWriter writer = new StreamWriter(saveFileName);
                        serializer.Serialize(writer, SaveParamsList);
                        writer.Close();

                        MessageBox.Show("Saving File Success!");

                        // Takes the text after the last backslash as the bare name; with no
                        // backslash LastIndexOf gives -1, the start index becomes 0, and the whole
                        // string is kept. For C:\cfg\a.cfg this yields a.cfg.
                        int _x = saveFileName.LastIndexOf("\\") + 1;
                        string _xStr = saveFileName.Substring(_x);

                        OpenedFileName = _xStr;
                        // Keeping the full path lets the next plain Save write to the same
                        // location without consulting ConfFolder.
                        UploadFile = saveFileName;

                        if (CommResources.AppMode)                                                                      // AdvancedMode allows Upload button to be always enabled
                        {
                            UploadButtonEnabled = true;
                        }

                        // A successful Save enables Save As, while a successful Save As enables
                        // Save.
                        CommResources.SaveFileAsBtnIsEnabled = true;
                    }
                    catch (Exception e1)
                    {
                        // The error is shown but not rethrown, so the command completes normally
                        // and the current file settings stay as they were.
                        MessageBox.Show(e1.Message);
                    }
                }

            }
            else                                                                                                // If file name has been chosen, then pushing SAVE => overwrite selected file 
            {
                // A plain Save writes to the full path of the file last opened or saved, falling
                // back to ConfFolder joined with the stored bare name. No dialog or overwrite prompt
                // is shown, and StreamWriter replaces the file's contents.
                string saveFileName = UploadFile ?? CommonResources.Instance.ConfFolder + "\\" + OpenedFileName;

                // Repeats the write sequence of the first branch; the serialize, message and
                // name-update steps appear in three places in this class, so a change to them must
                // be made in each.
                BuildSaveList();

                var serializer = new XmlSerializer(typeof(List<SaveParam>));
                try
                {
                    TextWriter writer = new StreamWriter(saveFileName);
                    serializer.Serialize(writer, SaveParamsList);
                    writer.Close();

                    MessageBox.Show("Saving File Success!");

                    int _x = saveFileName.LastIndexOf("\\") + 1;
                    string _xStr = saveFileName.Substring(_x);

                    OpenedFileName = _xStr;
                    // Reassigned even though it already held this path, so that a fallback path
                    // built from ConfFolder becomes the stored full path.
                    UploadFile = saveFileName;

                    if (CommResources.AppMode)                                                                      // AdvancedMode allows Upload button to be always enabled
                    {
                        UploadButtonEnabled = true;
                    }

                    CommResources.SaveFileAsBtnIsEnabled = true;
                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.Message);
                }
            }
        }

        private ICommand _saveCfgFileAsCmd;
        /// <summary>
        /// Same lazy pattern; runs SaveCfgFileAs.
        /// </summary>
        public ICommand SaveCfgFileAsCmd
        {
            get
            {
                if (_saveCfgFileAsCmd == null)
                {
                    _saveCfgFileAsCmd = new RelayCommand(param =>
                    {
                        SaveCfgFileAs();
                    });
                }

                return _saveCfgFileAsCmd;
            }
        }

        /// <summary>
        /// Always opens a dialog in ConfFolder and also offers a .txt filter; the content written
        /// is the same XML list whatever the extension. On success the chosen path becomes the
        /// current file and plain Save is enabled, so later Saves overwrite this new file without a
        /// dialog.
        /// </summary>
        private void SaveCfgFileAs()
        {
            SaveFileDialog saveCfgDialog = new SaveFileDialog();
            saveCfgDialog.InitialDirectory = CommonResources.Instance.ConfFolder;
            saveCfgDialog.OverwritePrompt = true;
            saveCfgDialog.DefaultExt = ".cfg";
            // Seeds the dialog with the current bare name, so Save As after an open proposes the
            // same file name.
            saveCfgDialog.FileName = OpenedFileName;
            saveCfgDialog.Filter = "Configuration file (*.cfg)|*.cfg|Text File (*.txt)|*.txt|All files (*.*)|*.*";

            if (saveCfgDialog.ShowDialog() == true)
            {
                string saveFileName = saveCfgDialog.FileName;

                // Same record building and write steps as SaveCfgFile, so files from both commands
                // have the same layout.
                BuildSaveList();

                var serializer = new XmlSerializer(typeof(List<SaveParam>));
                try
                {
                    TextWriter writer = new StreamWriter(saveFileName);
                    serializer.Serialize(writer, SaveParamsList);
                    writer.Close();

                    MessageBox.Show("Saving File Success!");

                    int _x = saveFileName.LastIndexOf("\\") + 1;
                    string _xStr = saveFileName.Substring(_x);

                    OpenedFileName = _xStr;
                    UploadFile = saveFileName;

                    if (CommResources.AppMode)                                                                      // AdvancedMode allows Upload button to be always enabled
                    {
                        UploadButtonEnabled = true;
                    }

                    CommResources.SaveFileBtnIsEnabled = true;
                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.Message);
                }
            }
        }

        /// <summary>
        /// Only the first record's position matters: the DEVICE_XML record with MC608_Cfg must stay
        /// first, because LoadParametersFromFile checks readParamsList[0] for that marker. Each
        /// later record takes its Name and register range from the device parameter and its value
        /// from this form's field through ToString. FlowrateFullScale, PulseOutputVolume,
        /// BatchingVolumeUT, LogLineInterval, the alarm Enabled flags and the display-only fields
        /// are not among the records.
        /// </summary>
        private void BuildSaveList()
        {
            SaveParamsList = new List<SaveParam>();

            SaveParam _tmp = new SaveParam();
            _tmp.Name = "DEVICE_XML";
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = "MC608_Cfg";                                // Additional checksomething...
            _tmp.Address = 0;
            _tmp.AddressEnd = 0;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            // Adding a parameter to files takes matching edits in three places: a record here, a
            // Name.Contains branch in LoadParametersFromFile, and the copies in InitLocParams and
            // UpdateRegisters.
            _tmp.Name = MC608_Device.FlowUnit.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = FlowUnit.ToString();
            _tmp.Address = MC608_Device.FlowUnit.Info.address;
            _tmp.AddressEnd = MC608_Device.FlowUnit.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.FlowTimebase.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = FlowTimebase.ToString();
            _tmp.Address = MC608_Device.FlowTimebase.Info.address;
            _tmp.AddressEnd = MC608_Device.FlowTimebase.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.ACCUnit.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = ACCUnit.ToString();
            _tmp.Address = MC608_Device.ACCUnit.Info.address;
            _tmp.AddressEnd = MC608_Device.ACCUnit.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.PulseLength.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = PulseLength.ToString();
            _tmp.Address = MC608_Device.PulseLength.Info.address;
            _tmp.AddressEnd = MC608_Device.PulseLength.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.PulseOutputTechUnit.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = PulseOutputTechUnit.ToString();
            _tmp.Address = MC608_Device.PulseOutputTechUnit.Info.address;
            _tmp.AddressEnd = MC608_Device.PulseOutputTechUnit.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.FSFrequencyOut.Name;
            // FSFrequencyOut is the only record tagged MB_FloatParam; the tag is stored but not
            // used when the file is read back.
            _tmp.Type = MBRegType.MB_FloatParam;
            _tmp.ValAsString = FSFrequencyOut.ToString();
            _tmp.Address = MC608_Device.FSFrequencyOut.Info.address;
            _tmp.AddressEnd = MC608_Device.FSFrequencyOut.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.ProgInConfig.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = ProgInConfig.ToString();
            _tmp.Address = MC608_Device.ProgInConfig.Info.address;
            _tmp.AddressEnd = MC608_Device.ProgInConfig.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.ProgOutConfig.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = ProgOutConfig.ToString();
            _tmp.Address = MC608_Device.ProgOutConfig.Info.address;
            _tmp.AddressEnd = MC608_Device.ProgOutConfig.Info.address_end;
            SaveParamsList.Add(_tmp);


            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.BatchingVolumeSet.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            // A float formatted with the current culture's decimal separator;
            // LoadParametersFromFile parses it with Convert.ToSingle under the current culture, so
            // reading it back depends on the same culture settings.
            _tmp.ValAsString = BatchingVolumeSet.ToString();
            _tmp.Address = MC608_Device.BatchingVolumeSet.Info.address;
            _tmp.AddressEnd = MC608_Device.BatchingVolumeSet.Info.address_end;
            SaveParamsList.Add(_tmp);


            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.DisplayLcdContrast.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = DisplayLcdContrast.ToString();
            _tmp.Address = MC608_Device.DisplayLcdContrast.Info.address;
            _tmp.AddressEnd = MC608_Device.DisplayLcdContrast.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.DisplayLcdBacklight.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = DisplayLcdBacklight.ToString();
            _tmp.Address = MC608_Device.DisplayLcdBacklight.Info.address;
            _tmp.AddressEnd = MC608_Device.DisplayLcdBacklight.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.DisplayLcdBacklightTimeout.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = DisplayLcdBacklightTimeout.ToString();
            _tmp.Address = MC608_Device.DisplayLcdBacklightTimeout.Info.address;
            _tmp.AddressEnd = MC608_Device.DisplayLcdBacklightTimeout.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.DisplayLanguage.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = DisplayLanguage.ToString();
            _tmp.Address = MC608_Device.DisplayLanguage.Info.address;
            _tmp.AddressEnd = MC608_Device.DisplayLanguage.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.DeviceAutoPowerOff.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = DeviceAutoPowerOff.ToString();
            _tmp.Address = MC608_Device.DeviceAutoPowerOff.Info.address;
            _tmp.AddressEnd = MC608_Device.DeviceAutoPowerOff.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.AlarmsMinFlow.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            // Saved as it stands, so a disabled alarm is written as 255 once the timer has run.
            _tmp.ValAsString = AlarmsMinFlow.ToString();
            _tmp.Address = MC608_Device.AlarmsMinFlow.Info.address;
            _tmp.AddressEnd = MC608_Device.AlarmsMinFlow.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.AlarmsMaxFlow.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = AlarmsMaxFlow.ToString();
            _tmp.Address = MC608_Device.AlarmsMaxFlow.Info.address;
            _tmp.AddressEnd = MC608_Device.AlarmsMaxFlow.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.FilterPeakCut.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = FilterPeakCut.ToString();
            _tmp.Address = MC608_Device.FilterPeakCut.Info.address;
            _tmp.AddressEnd = MC608_Device.FilterPeakCut.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.FilterCutOff.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = FilterCutOff.ToString();
            _tmp.Address = MC608_Device.FilterCutOff.Info.address;
            _tmp.AddressEnd = MC608_Device.FilterCutOff.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.FilterBypass.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = FilterBypass.ToString();
            _tmp.Address = MC608_Device.FilterBypass.Info.address;
            _tmp.AddressEnd = MC608_Device.FilterBypass.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.FilterAverage.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = FilterAverage.ToString();
            _tmp.Address = MC608_Device.FilterAverage.Info.address;
            _tmp.AddressEnd = MC608_Device.FilterAverage.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.FilterDamping.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            _tmp.ValAsString = FilterDamping.ToString();
            _tmp.Address = MC608_Device.FilterDamping.Info.address;
            _tmp.AddressEnd = MC608_Device.FilterDamping.Info.address_end;
            SaveParamsList.Add(_tmp);

            _tmp = new SaveParam();
            _tmp.Name = MC608_Device.DeviceLineFrequency.Name;
            _tmp.Type = MBRegType.MB_RegisterParam;
            // Stored as the plain number; the 50 Hz and 60 Hz flags are rebuilt from it after
            // loading.
            _tmp.ValAsString = DeviceLineFrequency.ToString();
            _tmp.Address = MC608_Device.DeviceLineFrequency.Info.address;
            _tmp.AddressEnd = MC608_Device.DeviceLineFrequency.Info.address_end;
            SaveParamsList.Add(_tmp);
        }


        private ICommand _uploadParamsMC608Cmd;
        /// <summary>
        /// Same lazy pattern; runs UploadParamsMC608.
        /// </summary>
        public ICommand UploadParamsMC608Cmd
        {
            get
            {
                if (_uploadParamsMC608Cmd == null)
                {
                    _uploadParamsMC608Cmd = new RelayCommand(param =>
                    {
                        UploadParamsMC608();
                    });
                }

                return _uploadParamsMC608Cmd;
            }
        }

        /// <summary>
        /// The upload has two steps: the fields are pushed into the MC608 singleton first, then
        /// StartUploadingShow sets the request after a 2 second delay. Edits made during that delay
        /// are not in the device object, because UpdateRegisters has already run.
        /// </summary>
        private void UploadParamsMC608()
        {
            UpdateRegisters();

            StartUploadingShow("Uploading...");
        }

        #region Upload Bar
        private Visibility _uploadBarVisibility;
        /// <summary>
        /// Unlike the settings properties, this setter raises a change on every assignment, even
        /// with the same value.
        /// </summary>
        public Visibility UploadBarVisibility
        {
            get => _uploadBarVisibility;
            set
            {
                _uploadBarVisibility = value;
                OnPropertyChanged(nameof(UploadBarVisibility));
            }
        }

        private string _uploadBarMessage;
        /// <summary>
        /// Also raises on every assignment, so showing the same message twice still notifies the
        /// bar.
        /// </summary>
        public string UploadBarMessage
        {
            get => _uploadBarMessage;
            set
            {
                _uploadBarMessage = value;
                OnPropertyChanged(nameof(UploadBarMessage));
            }
        }

        private Brush _uploadMessageBackground;
        public Brush UploadMessageBackground
        {
            get => _uploadMessageBackground;
            set
            {
                if (value != _uploadMessageBackground)
                {
                    _uploadMessageBackground = value;
                    OnPropertyChanged(nameof(UploadMessageBackground));
                }
            }
        }

        /// <summary>
        /// async void lets the command return at once. The bar shows the message on the skin's
        /// brand colour, and after 2 seconds the request status is set on the ConnectionManager.
        /// Setting Request is the only upload trigger in this class. The method is public, so
        /// anything calling it starts an upload with whatever the device object holds.
        /// </summary>
        public async void StartUploadingShow(string _message)
        {
            UploadBarMessage = _message;
            // The brush is rebuilt from the active skin's ARGB parts on each call, so a skin
            // change shows on the next upload.
            UploadMessageBackground = new SolidColorBrush(Color.FromArgb(ActiveSkin.BrandMainColorAlfa, ActiveSkin.BrandMainColorRed, ActiveSkin.BrandMainColorGreen, ActiveSkin.BrandMainColorBlue));
            UploadBarVisibility = Visibility.Visible;

            // Called from a command on the UI thread, so the await resumes there through WPF's
            // synchronization context before touching the connection.
            await System.Threading.Tasks.Task.Delay(2000);

            Connection.UpdateParamsRequest = ConnectionManager.UploadStatus.Request;                                            // Start uploading MC608 ....
        }

        /// <summary>
        /// Run when the status becomes Success. It shows a green "Success" for 2 seconds, hides the
        /// bar and resets the status to None. The handler's switch ignores None, so the reset does
        /// not call back into these methods.
        /// </summary>
        public async void SuccessUploadingShow()
        {
            UploadBarMessage = "Success";
            UploadMessageBackground = Brushes.Green;

            await System.Threading.Tasks.Task.Delay(2000);
            UploadBarVisibility = Visibility.Collapsed;
            Connection.UpdateParamsRequest = ConnectionManager.UploadStatus.None;
        }

        /// <summary>
        /// Failure counterpart with a red bar; it also resets the status to None after 2 seconds,
        /// ready for the next StartUploadingShow.
        /// </summary>
        public async void FailUploadingShow()
        {
            UploadBarMessage = "Fail";
            UploadMessageBackground = Brushes.Red;

            await System.Threading.Tasks.Task.Delay(2000);
            UploadBarVisibility = Visibility.Collapsed;
            Connection.UpdateParamsRequest = ConnectionManager.UploadStatus.None;
        }

        /// <summary>
        /// Only Success and Fail are handled; Request, set by StartUploadingShow, and None, set by
        /// the two result methods, fall through the switch. The property is matched by its name as
        /// a string, so a renamed UpdateParamsRequest would no longer reach this handler.
        /// </summary>
        private void Connection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpdateParamsRequest")                                                                        // Show the upload result depending on upload status...
            {
                switch (Connection.UpdateParamsRequest)
                {
                    case ConnectionManager.UploadStatus.Success:
                        SuccessUploadingShow();
                        break;

                    case ConnectionManager.UploadStatus.Fail:
                        FailUploadingShow();
                        break;
                }
            }
        }
        #endregion

        // Load parameters from selected file into viewModel parameter
        private ICommand _openFileCmd;
        /// <summary>
        /// Same lazy pattern; runs OpenFile.
        /// </summary>
        public ICommand OpenFileCmd
        {
            get
            {
                if (_openFileCmd == null)
                {
                    _openFileCmd = new RelayCommand(param =>
                    {
                        OpenFile();
                    });
                }

                return _openFileCmd;
            }
        }

        /// <summary>
        /// On a confirmed choice, the name and path are stored before loading, and the Save buttons
        /// and Upload are enabled afterwards. LoadParametersFromFile reports problems only through
        /// message boxes, so these steps run even when the file was refused or failed partway.
        /// </summary>
        private void OpenFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = CommonResources.Instance.ConfFolder;
            openFileDialog.DefaultExt = ".cfg";
            openFileDialog.Filter = "Configuration file (*.cfg)|*.cfg|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                // Same bare-name split as the save paths; a name with no backslash is kept whole.
                int _x = openFileDialog.FileName.LastIndexOf("\\") + 1;
                string _xStr = openFileDialog.FileName.Substring(_x);

                OpenedFileName = _xStr;
                UploadFile = openFileDialog.FileName;

                LoadParametersFromFile(openFileDialog.FileName);

                CommResources.SaveFileBtnIsEnabled = true;
                CommResources.SaveFileAsBtnIsEnabled = true;

                if (CommResources.AppMode)                                                                      // AdvancedMode allows Upload button to be always enabled
                {
                    UploadButtonEnabled = true;
                }
            }
        }

        /// <summary>
        /// Deserializes a List&lt;SaveParam&gt;, refuses the file unless the first record's value
        /// contains MC608_Cfg, then assigns each record to every field whose key appears in its
        /// Name. Type and addresses are ignored, record order does not matter, and unknown names
        /// are skipped. The outer catch covers a file that cannot be opened; the inner one covers
        /// bad XML, an empty list, a record without a Name, or a number out of range. Fields
        /// assigned before the failing record keep their new values.
        /// </summary>
        private void LoadParametersFromFile(string _file)
        {
            List<SaveParam> readParamsList = new List<SaveParam>();

            // The serializer type must match the one used when saving, or the ArrayOfSaveParam
            // root will not be recognised and Deserialize throws into the inner catch.
            var deserializer = new XmlSerializer(typeof(List<SaveParam>));

            try
            {
                TextReader reader = new StreamReader(_file);

                try
                {
                    readParamsList = (List<SaveParam>)deserializer.Deserialize(reader);

                    reader.Close();

                    // An empty list makes readParamsList[0] throw into the inner catch. The check
                    // uses Contains, so any first value that includes the marker passes; a file
                    // that fails it is refused before any field changes.
                    if (!readParamsList[0].ValAsString.Contains("MC608_Cfg"))
                    {
                        MessageBox.Show("Not for MC608", "Cfg File Error", MessageBoxButton.OK, MessageBoxImage. Error);
                        
                        return;
                    }

                    // Every key is tested against every record, so a Name containing two keys
                    // would set both fields; a record whose value element is missing converts to
                    // 0, since Convert returns 0 for a null string.
                    foreach (SaveParam _temp in readParamsList)
                    {
                        if (_temp.Name.Contains("FlowUnit"))
                        {
                            // Convert.ToUInt16 parses with the current culture; text such as 70000
                            // or -1 throws an OverflowException, which ends the loop in the inner
                            // catch.
                            FlowUnit = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("FlowTimebase"))
                        {
                            FlowTimebase = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("ACCUnit"))
                        {
                            ACCUnit = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("PulseLength"))
                        {
                            PulseLength = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("PulseOutputTechUnit"))
                        {
                            PulseOutputTechUnit = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("FSFrequencyOut"))
                        {
                            // Float values are parsed with the current culture, matching how
                            // BuildSaveList wrote them with ToString.
                            FSFrequencyOut = Convert.ToSingle(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("ProgInConfig"))
                        {
                            ProgInConfig = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("ProgOutConfig"))
                        {
                            ProgOutConfig = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("BatchingVolumeSet"))
                        {
                            BatchingVolumeSet = Convert.ToSingle(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("DisplayLcdContrast"))
                        {
                            DisplayLcdContrast = Convert.ToUInt16(_temp.ValAsString);
                        }

                        // The name DisplayLcdBacklightTimeout also contains DisplayLcdBacklight,
                        // so it is excluded here; without that the timeout's value would also land
                        // in the backlight field.
                        if (_temp.Name.Contains("DisplayLcdBacklight") && !_temp.Name.Contains("DisplayLcdBacklightTimeout"))
                        {
                            DisplayLcdBacklight = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("DisplayLcdBacklightTimeout"))
                        {
                            DisplayLcdBacklightTimeout = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("DisplayLanguage"))
                        {
                            DisplayLanguage = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("DeviceAutoPowerOff"))
                        {
                            DeviceAutoPowerOff = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("AlarmsMinFlow"))
                        {
                            // The loaded value is reconciled with the current Enabled flag on the
                            // next tick; with the flag off it becomes 255 regardless of the file.
                            AlarmsMinFlow = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("AlarmsMaxFlow"))
                        {
                            AlarmsMaxFlow = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("FilterPeakCut"))
                        {
                            FilterPeakCut = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("FilterCutOff"))
                        {
                            FilterCutOff = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("FilterBypass"))
                        {
                            FilterBypass = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("FilterAverage"))
                        {
                            FilterAverage = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("FilterDamping"))
                        {
                            FilterDamping = Convert.ToUInt16(_temp.ValAsString);
                        }

                        if (_temp.Name.Contains("DeviceLineFrequency"))
                        {
                            // After loading, the line-frequency flags, alarm values and panel
                            // visibility are aligned by the next timer tick rather than here.
                            DeviceLineFrequency = Convert.ToUInt16(_temp.ValAsString);
                        }


                    }
                }
                catch (Exception e1)
                {
                    // Closing here covers the failure paths; on success, and on the marker check,
                    // the reader is already closed right after deserializing.
                    reader.Close();
                    MessageBox.Show(e1.Message);
                }
            }
            catch (Exception e2)
            {
                // Reached when the file cannot be opened, for example a path that no longer
                // exists; no field has changed at this point.
                MessageBox.Show(e2.Message);
            }
        }

        #endregion

        /// <summary>
        /// Each accessor returns the shared singleton at the moment it is read, so this view model
        /// keeps no field referencing device, connection or skin state of its own.
        /// </summary>
        public SkinData ActiveSkin { get => SkinData.Instance; }
        public UIElements UserInterface { get => UIElements.Instance; }
        /// <summary>
        /// Source read by InitLocParams and target written by UpdateRegisters; its parameter names
        /// and register info also label the records in a saved file.
        /// </summary>
        public MC608 MC608_Device { get => MC608.Instance; }
        public Parameters DeviceParameters { get => Parameters.Instance; }
        public CommonResources CommResources { get => CommonResources.Instance; }
        public ReadOnlyParameters DeviceMeasures { get => ReadOnlyParameters.Instance; }
        /// <summary>
        /// The same connection object drives uploads: StartUploadingShow writes its request status
        /// and Connection_PropertyChanged reacts to its change notifications.
        /// </summary>
        public ConnectionManager Connection { get => ConnectionManager.Instance; }
        public FileCfgManager Files { get => FileCfgManager.Instance; }

    }
}
