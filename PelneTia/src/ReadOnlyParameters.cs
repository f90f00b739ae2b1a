/*
 * Holds the variables, settings, log collections and download-panel flags that the views read
 * through Instance. Measurement, instrument and I/O variables are created lazily by their getters
 * and registered by Name in one of five ReadVarBundle fields through AddVarToBundle.
 * InitMeasureBundles rebuilds all five bundles with fixed BundleIds and fresh variables. It must
 * run before ReadRamBundle, which picks a bundle by the requested id, attaches a port handler and
 * returns the shared object. GSM values and log collections are only created on demand and never
 * bundled. The download-state properties are plain fields whose setters notify only on a real
 * change.
 */
using System;
using System.Windows;
using UniversalConnect;
using UniversalConnect.StdCommands;
using UniversalConnect.Modbus;
namespace PelneTia
{
    /// <summary>
    /// Shared store behind the measurement, I/O and GSM screens. Reading values are grouped into
    /// five ReadVarBundle objects, each with a numeric BundleId. ReadRamBundle hands out a bundle
    /// by that id for reading over a port. Log collections and download-panel state are kept here
    /// as well, so every view bound to Instance sees the same data.
    /// </summary>
    public class ReadOnlyParameters : ObservableObject
    {
        #region Singleton

        /// <summary>
        /// Stays null until Instance is first read. From then on every caller of Instance gets this
        /// same object.
        /// </summary>
        private static ReadOnlyParameters _instance = null;
        /// <summary>
        /// Creation is lazy and the check has no lock. Two threads that read Instance together the
        /// very first time could each see null. Each would then construct its own object, and one
        /// of those objects would be discarded.
        /// </summary>
        public static ReadOnlyParameters Instance
        {
            // No explicit constructor exists, so creating the object only runs field initializers.
            // Every bundle, variable and collection is therefore still null, and the uint, bool
            // and enum state sits at its default.
            get
            {
                // After the first call this test is false for the rest of the process. The object
                // is never replaced through this property.
                if (_instance == null)
                {
                    // Creating the object builds no ReadVarBundle. Until InitMeasureBundles is
                    // called, the first getter of each group builds that group's bundle itself,
                    // with BundleId 0.
                    _instance = new ReadOnlyParameters();
                }
                // Returning the cached reference is what lets the measurement, I/O and GSM views
                // share one set of variable objects and one set of download flags.
                return _instance;
            }

        }
        #endregion


        #region Measurments and Instruments Variables.

        /// <summary>
        /// Backing field for FlowRateMS. It is written by the getter while null and overwritten on
        /// every InitMeasureBundles call, so its identity can change during the process.
        /// </summary>
        private FRATE_MS _flowrateMS = null;
        /// <summary>
        /// Belongs to the measurement bundle, BundleId 0x10000 once InitMeasureBundles has run. If
        /// this getter runs before InitMeasureBundles, AddVarToBundle has no bundle to use. It
        /// builds one with BundleId 0, because the default onCreateBundleId is passed.
        /// InitMeasureBundles later replaces both that bundle and this field with new objects. A
        /// reference fetched earlier then points to an instance that is no longer in the bundle, so
        /// bundle reads no longer update it.
        /// </summary>
        public FRATE_MS FlowRateMS
        {
            get
            {
                // Only true before InitMeasureBundles, or if the field is still null for some
                // other reason. This is the only path where the getter adds to a bundle.
                if (_flowrateMS == null)
                {
                    _flowrateMS = new FRATE_MS();
                    // The ref lets AddVarToBundle create _ramMeasBundleCmd when it is still null.
                    // The new bundle is stored back into the field, so later getters in this group
                    // add to that same bundle.
                    AddVarToBundle(ref _ramMeasBundleCmd, _flowrateMS);
                }
                // Hands back the same instance on repeated reads. Only an InitMeasureBundles call
                // between two reads makes them differ, and nothing notifies a binding of that
                // change.
                return _flowrateMS;
            }
        }

        /// <summary>
        /// Backing field for FlowRateTU, the second member of the measurement group. After
        /// InitMeasureBundles it sits in the bundle with BundleId 0x10000.
        /// </summary>
        private FRATE_UTTB _flowrateTU = null;
        public FRATE_UTTB FlowRateTU
        {
            // Same lazy pattern as FlowRateMS: a null field gets a new variable, which is added to
            // _ramMeasBundleCmd; the bundle is created with BundleId 0 if it is still null.
            get
            {
                if (_flowrateTU == null)
                {
                    _flowrateTU = new FRATE_UTTB();
                    // The variable goes in under its Name. If the bundle already holds an entry
                    // with that Name, the call leaves the bundle as it was, and this field keeps
                    // an object the bundle does not contain.
                    AddVarToBundle(ref _ramMeasBundleCmd, _flowrateTU);
                }
                // Once the field is set, later reads skip AddVarToBundle entirely, so the bundle
                // is touched at most once per field from this getter.
                return _flowrateTU;
            }
        }

        /// <summary>
        /// Third measurement variable. InitMeasureBundles reassigns it together with the other
        /// seven.
        /// </summary>
        private FRATE_PERC _flowRatePERC = null;
        public FRATE_PERC FlowRatePERC
        {
            get
            {

                if (_flowRatePERC == null)
                {
                    // Example: on a fresh Instance, reading FlowRatePERC first creates
                    // _ramMeasBundleCmd with BundleId 0 and one entry. ReadRamBundle(0x10000) then
                    // returns that one-entry bundle until InitMeasureBundles replaces it.
                    _flowRatePERC = new FRATE_PERC();
                   AddVarToBundle(ref _ramMeasBundleCmd, _flowRatePERC);
                }
                // Returns the field, which may be an instance from an earlier InitMeasureBundles
                // call if the caller kept it.
                return _flowRatePERC;
            }
        }

        /// <summary>
        /// Backing field for Icoil_mA, part of the measurement group read by
        /// ReadRamBundle(0x10000).
        /// </summary>
        private ICOIL_MA _icoil_mA = null;
        public ICOIL_MA Icoil_mA
        {
            get
            {

                if (_icoil_mA == null)
                {
                    _icoil_mA = new ICOIL_MA();
                    // Adds to whatever object _ramMeasBundleCmd holds right now, which may be a
                    // bundle that outside code assigned, since the bundle fields are public.
                    AddVarToBundle(ref _ramMeasBundleCmd, _icoil_mA);
                }
                return _icoil_mA;
            }
        }

        /// <summary>
        /// Backing field for TotalPositiveM3, the first of four accumulator variables in the
        /// measurement bundle.
        /// </summary>
        private TPACC_M3 _tpAccM3 = null;
        public TPACC_M3 TotalPositiveM3
        {
            get
            {

                if (_tpAccM3 == null)
                {
                    _tpAccM3 = new TPACC_M3();
                    // The order of first reads decides insertion order in a bundle built this way.
                    // InitMeasureBundles later uses its own fixed order.
                    AddVarToBundle(ref _ramMeasBundleCmd, _tpAccM3);
                }
                return _tpAccM3;
            }
        }

        /// <summary>
        /// Backing field for TotalNegativeM3, in the same measurement bundle as the positive total.
        /// </summary>
        private TNACC_M3 _tnAccM3 = null;
        public TNACC_M3 TotalNegativeM3
        {
            get
            {

                if (_tnAccM3 == null)
                {
                    _tnAccM3 = new TNACC_M3();
                    // Registered in the same bundle as TotalPositiveM3, so one read of bundle
                    // 0x10000 covers both totals.
                    AddVarToBundle(ref _ramMeasBundleCmd, _tnAccM3);
                }
                return _tnAccM3;
            }
        }

        /// <summary>
        /// Backing field for PartialPositiveM3, in the measurement group.
        /// </summary>
        private PPACC_M3 _ppAccM3 = null;
        public PPACC_M3 PartialPositiveM3
        {
            get
            {

                if (_ppAccM3 == null)
                {
                    _ppAccM3 = new PPACC_M3();
                    // Joins the measurement bundle only if its Name is not already a key there.
                    AddVarToBundle(ref _ramMeasBundleCmd, _ppAccM3);
                }
                return _ppAccM3;
            }
        }

        /// <summary>
        /// Backing field for PartialNegativeM3, the last of the eight measurement variables.
        /// </summary>
        private PNACC_M3 _pnAccM3 = null;
        public PNACC_M3 PartialNegativeM3
        {
            get
            {

                if (_pnAccM3 == null)
                {
                    _pnAccM3 = new PNACC_M3();
                    // Once the eight measurement getters have all run before InitMeasureBundles,
                    // the BundleId 0 bundle can hold up to eight entries, one for each distinct
                    // Name.
                    AddVarToBundle(ref _ramMeasBundleCmd, _pnAccM3);
                }
                // Returns the cached field. A null result is not possible here, because the branch
                // above always assigns before returning.
                return _pnAccM3;
            }
        }


        /// <summary>
        /// From here down to FwRevision, variables go to the "others" bundle, 0x10001, and not the
        /// measurement bundle. ReadRamBundle(0x10001) is therefore the read that refreshes them.
        /// </summary>
        private EVENTS_COUNT _eventsCount = null;
        /// <summary>
        /// First member of the others group. Its getter targets _ramOthersBundleCmd, not the
        /// measurement bundle.
        /// </summary>
        public EVENTS_COUNT EventsCount
        {
            get
            {

                if (_eventsCount == null)
                {
                    _eventsCount = new EVENTS_COUNT();
                    // Creates _ramOthersBundleCmd with BundleId 0 if no bundle exists yet, exactly
                    // as the measurement getters do for theirs.
                    AddVarToBundle(ref _ramOthersBundleCmd, _eventsCount);
                }
                return _eventsCount;
            }
        }

        /// <summary>
        /// Backing field for LogLastRow, in the others group.
        /// </summary>
        private LOG_LAST_ROW _logLastRow = null;
        public LOG_LAST_ROW LogLastRow
        {
            get
            {

                if (_logLastRow == null)
                {
                    _logLastRow = new LOG_LAST_ROW();
                    // Shares the others bundle with EventsCount, so the two values come from the
                    // same bundle read.
                    AddVarToBundle(ref _ramOthersBundleCmd, _logLastRow);
                }
                return _logLastRow;
            }
        }

        /// <summary>
        /// Backing field for FwVersion, third member of the others group.
        /// </summary>
        private FW_VER _fwVersion = null;
        public FW_VER FwVersion
        {
            get
            {

                if (_fwVersion == null)
                {
                    _fwVersion = new FW_VER();
                    // Joins the others bundle under its Name. An entry that already uses the same
                    // Name keeps its place.
                    AddVarToBundle(ref _ramOthersBundleCmd, _fwVersion);
                }
                return _fwVersion;
            }
        }

        /// <summary>
        /// Backing field for FwRevision, the fourth and last member of the others bundle.
        /// </summary>
        private FW_REV _fwRevision = null;
        public FW_REV FwRevision
        {
            get
            {

                if (_fwRevision == null)
                {
                    _fwRevision = new FW_REV();
                    // After InitMeasureBundles, the others bundle holds these four variables in
                    // the order EventsCount, LogLastRow, FwVersion, FwRevision.
                    AddVarToBundle(ref _ramOthersBundleCmd, _fwRevision);
                }
                return _fwRevision;
            }
        }

        /// <summary>
        /// Backing field for HW_Version. Only its getter and InitMeasureBundles ever write it.
        /// </summary>
        private HW_INFO _hW_Version = null;
        /// <summary>
        /// Unlike its neighbours, this variable is never added to any bundle, here or in
        /// InitMeasureBundles. Reading bundle 0x10001 does not fill it, so its value has to arrive
        /// by some other path.
        /// </summary>
        public HW_INFO HW_Version
       {
            get
            {

                if (_hW_Version == null)
                {
                    // Created bare, with no AddVarToBundle call. See the note on the property.
                    _hW_Version = new HW_INFO();
                }
                return _hW_Version;
            }
        }

        /// <summary>
        /// Backing field for TemperatureT1. It is created here or by InitMeasureBundles, and the
        /// T1/T2/pressure bundle holds it.
        /// </summary>
        private TEMP_T1 _temperatureT1 = null;
        /// <summary>
        /// The two temperatures and the pressure probe share bundle 0x10002. One
        /// ReadRamBundle(0x10002) covers all three.
        /// </summary>
        public TEMP_T1 TemperatureT1
        {
            get
            {

                if (_temperatureT1 == null)
                {
                    _temperatureT1 = new TEMP_T1();
                    // Builds _ramT1T2PressBundleCmd with BundleId 0 if this is the first variable
                    // of the group to be read before InitMeasureBundles.
                    AddVarToBundle(ref _ramT1T2PressBundleCmd, _temperatureT1);
                }
                return _temperatureT1;
            }
        }

        private TEMP_T2 _temperatureT2 = null;
        public TEMP_T2 TemperatureT2
        {
            get
            {

                if (_temperatureT2 == null)
                {
                    _temperatureT2 = new TEMP_T2();
                    // Shares the bundle with TemperatureT1. The two temperatures are refreshed
                    // only together, through bundle 0x10002.
                    AddVarToBundle(ref _ramT1T2PressBundleCmd, _temperatureT2);
                }
                return _temperatureT2;
            }
        }


        private PRESSURE _pressureProbe = null;
        public PRESSURE PressureProbe
        {
            get
            {

                if (_pressureProbe == null)
                {
                    _pressureProbe = new PRESSURE();
                    // Third and last member of the 0x10002 group. InitMeasureBundles adds it after
                    // both temperatures.
                    AddVarToBundle(ref _ramT1T2PressBundleCmd, _pressureProbe);
                }
                return _pressureProbe;
            }
        }

        /// <summary>
        /// Backing field for the Bluetooth/RS485 hardware version, first of the four variables in
        /// bundle 0x10003.
        /// </summary>
        private BT_HW_VER _bluetoothRS485_HW_Version = null;
        /// <summary>
        /// The four Bluetooth/RS485 variables share bundle 0x10003.
        /// </summary>
        public BT_HW_VER BluetoothRS485_HW_Version
        {
            get
            {

                if (_bluetoothRS485_HW_Version == null)
                {
                    _bluetoothRS485_HW_Version = new BT_HW_VER();
                    // Creates _ramBluetoothRS485Cmd with BundleId 0 if it is still null.
                    // InitMeasureBundles later replaces that bundle with one whose BundleId is
                    // 0x10003.
                    AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_HW_Version);
                }
                return _bluetoothRS485_HW_Version;
            }
        }

        private BT_FW_VER _bluetoothRS485_FW_Version = null;
        public BT_FW_VER BluetoothRS485_FW_Version
        {
            get
            {

                if (_bluetoothRS485_FW_Version == null)
                {
                    _bluetoothRS485_FW_Version = new BT_FW_VER();
                    // Same bundle as the hardware version, so one ReadRamBundle(0x10003) covers
                    // both version values.
                    AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_FW_Version);
                }
                return _bluetoothRS485_FW_Version;
            }
        }

        private BT_FW_REV _bluetoothRS485_FW_Revision = null;
        public BT_FW_REV BluetoothRS485_FW_Revision
        {
            get
            {

                if (_bluetoothRS485_FW_Revision == null)
                {
                    _bluetoothRS485_FW_Revision = new BT_FW_REV();
                    // Third Bluetooth/RS485 variable, added under its own Name.
                    AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_FW_Revision);
                }
                return _bluetoothRS485_FW_Revision;
            }
        }

        private BT_STATUS _bluetoothRS485_Status = null;
        public BT_STATUS BluetoothRS485_Status
        {
            get
            {

                if (_bluetoothRS485_Status == null)
                {
                    _bluetoothRS485_Status = new BT_STATUS();
                    // Fourth and last Bluetooth/RS485 variable. After InitMeasureBundles the
                    // bundle holds these four in declaration order.
                    AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_Status);
                }
                return _bluetoothRS485_Status;
            }
        }

       #endregion

         #region IO Variables.

        private INFO_BOARD_MODEL _info_BoardModel = null;
        /// <summary>
        /// Same lazy pattern as above. Before InitMeasureBundles, this getter would create the I/O
        /// bundle with BundleId 0 rather than 0x8000.
        /// </summary>
        public INFO_BOARD_MODEL Info_BoardModel
        {
            get
            {
               
                if (_info_BoardModel == null)
                {
                    _info_BoardModel = new INFO_BOARD_MODEL();
                    // Creates _ioVariablesBundleCmd if it is still null. This is the first of
                    // twenty variables that share that bundle.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _info_BoardModel);
                }
                return _info_BoardModel;
            }
        }
        private INFO_FW_VER _info_FwVersion = null;
        public INFO_FW_VER Info_FwVersion
        {
            get
            {
               
                if (_info_FwVersion == null)
                {
                    _info_FwVersion = new INFO_FW_VER();
                    // Goes to the I/O bundle as well. Every getter in this region targets the same
                    // _ioVariablesBundleCmd field.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _info_FwVersion);
                }
                return _info_FwVersion;
            }
        }
        private INFO_FW_REV _info_FwRevision = null;
        public INFO_FW_REV Info_FwRevision
        {
            get
            {
               
                if (_info_FwRevision == null)
                {
                    _info_FwRevision = new INFO_FW_REV();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _info_FwRevision);
                }
                return _info_FwRevision;
            }
        }
        private INFO_FW_DATE _info_FwDate = null;
        public INFO_FW_DATE Info_FwDate
        {
            get
            {
               
                if (_info_FwDate == null)
                {
                    _info_FwDate = new INFO_FW_DATE();
                    // Fourth info variable. After InitMeasureBundles all four info variables sit
                    // at the front of the I/O bundle.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _info_FwDate);
                }
                return _info_FwDate;
            }
        }

        private WEB_IP_ADDRESS _web_IPAddress = null;
        public WEB_IP_ADDRESS Web_IPAddress
        {
            get
            {
               
                if (_web_IPAddress == null)
                {
                    _web_IPAddress = new WEB_IP_ADDRESS();
                    // Network variable in the I/O bundle, read together with the board information
                    // through ReadRamBundle(0x8000).
                    AddVarToBundle(ref _ioVariablesBundleCmd, _web_IPAddress);
                }
                return _web_IPAddress;
            }
        }
        private WEB_MAC_ADDRESS _web_MACAddress = null;
        public WEB_MAC_ADDRESS Web_MACAddress
        {
            get
            {
               
                if (_web_MACAddress == null)
                {
                    _web_MACAddress = new WEB_MAC_ADDRESS();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _web_MACAddress);
                }
                return _web_MACAddress;
            }
        }

        private HMS_MODULE_STATE _hms_ModuleState = null;
        public HMS_MODULE_STATE HMS_ModuleState
        {
            get
            {
                
                if (_hms_ModuleState == null)
                {
                    _hms_ModuleState = new HMS_MODULE_STATE();
                    // Added to the I/O bundle only while its field is null. Once set, later reads
                    // return the cached object.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _hms_ModuleState);
                }
                return _hms_ModuleState;
            }
        }
        private HMS_CONN_STATE _hms_ConnectionState = null;
        public HMS_CONN_STATE HMS_ConnectionState
        {
            get
            {
               
                if (_hms_ConnectionState == null)
                {
                    _hms_ConnectionState = new HMS_CONN_STATE();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _hms_ConnectionState);
                }
                return _hms_ConnectionState;
            }
        }

        private DAC161_STATE _daC161_State = null;
        public DAC161_STATE DAC161_State
        {
            get
            {
                if (_daC161_State == null)
                {
                    _daC161_State = new DAC161_STATE();
                    // The two DAC161 variables live in the same I/O bundle as everything else in
                    // this region. No separate bundle exists for them.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _daC161_State);
                }
                return _daC161_State;
            }
        }
        private DAC161_OUT_mA _daC161_Out_mA = null;
        public DAC161_OUT_mA DAC161_Out_mA
        {
            get
            {
                if (_daC161_Out_mA == null)
                {
                    _daC161_Out_mA = new DAC161_OUT_mA();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _daC161_Out_mA);
                }
                return _daC161_Out_mA;
            }
        }

        private SYSTEM_TASK_STATES _system_TaskStates = null;
        public SYSTEM_TASK_STATES System_TaskStates
        {
            get
            {
                
                if (_system_TaskStates == null)
                {
                    _system_TaskStates = new SYSTEM_TASK_STATES();
                    // Task state and task error variables are separate objects in the I/O bundle.
                    // Nothing here links one to the other.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _system_TaskStates);
                }
                return _system_TaskStates;
            }
        }
        private SYSTEM_TASK_ERRORS _system_TaskErrors = null;
        public SYSTEM_TASK_ERRORS System_TaskErrors
        {
            get
            {
               
                if (_system_TaskErrors == null)
                {
                    _system_TaskErrors = new SYSTEM_TASK_ERRORS();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _system_TaskErrors);
                }
                return _system_TaskErrors;
            }
        }
        private SYSTEM_DATE_TIME _system_DateTime = null;
        public SYSTEM_DATE_TIME System_DateTime
        {
            get
            {
               
                if (_system_DateTime == null)
                {
                    _system_DateTime = new SYSTEM_DATE_TIME();
                    // SYSTEM_DATE_TIME joins the I/O bundle under its Name. No other region in
                    // this class uses that bundle.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _system_DateTime);
                }
                return _system_DateTime;
            }
        }
        private SYSTEM_MB_LOGS _system_MB_Logs = null;
        public SYSTEM_MB_LOGS System_MB_Logs
        {
            get
            {
               
                if (_system_MB_Logs == null)
                {
                    _system_MB_Logs = new SYSTEM_MB_LOGS();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _system_MB_Logs);
                }
                return _system_MB_Logs;
            }
        }
        private SYSTEM_MB_EVENTS _system_MB_Events = null;
        public SYSTEM_MB_EVENTS System_MB_Events
        {
            get
            {
                
                if (_system_MB_Events == null)
                {
                    _system_MB_Events = new SYSTEM_MB_EVENTS();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _system_MB_Events);
                }
                return _system_MB_Events;
            }
        }

        private FILE_SYSTEM_FLAGS _fileSystem_Flags = null;
        public FILE_SYSTEM_FLAGS FileSystem_Flags
        {
            get
            {
                if (_fileSystem_Flags == null)
                {
                    _fileSystem_Flags = new FILE_SYSTEM_FLAGS();
                    // File system flags, file count and saved-log and saved-event counters are
                    // four separate entries in the I/O bundle.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_Flags);
                }
                return _fileSystem_Flags;
            }
        }
        private FILE_SYSTEM_FILE_COUNT _fileSystem_FileCount = null;
        public FILE_SYSTEM_FILE_COUNT FileSystem_FileCount
        {
            get
            {
                if (_fileSystem_FileCount == null)
                {
                    _fileSystem_FileCount = new FILE_SYSTEM_FILE_COUNT();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_FileCount);
                }
                return _fileSystem_FileCount;
            }
        }
        private FILE_SYSTEM_SAVED_LOGS _fileSystem_SavedLogs = null;
        public FILE_SYSTEM_SAVED_LOGS FileSystem_SavedLogs
        {
            get
            {
                if (_fileSystem_SavedLogs == null)
                {
                    _fileSystem_SavedLogs = new FILE_SYSTEM_SAVED_LOGS();
                    // Same lazy registration. Before InitMeasureBundles, the order of first reads
                    // sets the order of entries in the BundleId 0 bundle.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_SavedLogs);
                }
                return _fileSystem_SavedLogs;
            }
        }
        private FILE_SYSTEM_SAVED_EVENTS _fileSystem_SavedEvents = null;
        public FILE_SYSTEM_SAVED_EVENTS FileSystem_SavedEvents
        {
            get
            {
                if (_fileSystem_SavedEvents == null)
                {
                    _fileSystem_SavedEvents = new FILE_SYSTEM_SAVED_EVENTS();
                    AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_SavedEvents);
                }
                return _fileSystem_SavedEvents;
            }
        }

        private BLUETOOTH_STATE _bluetooth_Connection_State = null;
        public BLUETOOTH_STATE Bluetooth_Connection_State
        {
            get
            {

                if (_bluetooth_Connection_State == null)
                {
                    _bluetooth_Connection_State = new BLUETOOTH_STATE();
                    // Last I/O variable. InitMeasureBundles also adds it last, so it closes the
                    // twenty-entry bundle.
                    AddVarToBundle(ref _ioVariablesBundleCmd, _bluetooth_Connection_State);
                }
                return _bluetooth_Connection_State;
            }
        }

        #endregion



        #region GSM Settings.

        private Mobile_num_1 _gsm_Mobile_num_1 = null;
        /// <summary>
        /// Nothing in the shown code ever resets a GSM field after creation. One instance per
        /// setting lives as long as the singleton.
        /// </summary>
        public Mobile_num_1 GSM_Mobile_num_1
        {
            // Unlike the bundled getters, first access here only creates the object. It is never
            // put in a ReadVarBundle, so no ReadRamBundle call returns a bundle that holds it.
            get
            {

                if (_gsm_Mobile_num_1 == null)
                {
                    // InitMeasureBundles never assigns this field, so the object built here
                    // survives any number of bundle rebuilds.
                    _gsm_Mobile_num_1 = new Mobile_num_1();
                }
                // Every caller gets the same object, so a value one view writes into it is what
                // the other GSM views read.
                return _gsm_Mobile_num_1;
            }
        }
        private Mobile_num_2 _gsm_Mobile_num_2 = null;
        public Mobile_num_2 GSM_Mobile_num_2
        {
            get
            {

                if (_gsm_Mobile_num_2 == null)
                {
                    _gsm_Mobile_num_2 = new Mobile_num_2();
                }
                return _gsm_Mobile_num_2;
            }
        }
        private Mobile_num_3 _gsm_Mobile_num_3 = null;
        public Mobile_num_3 GSM_Mobile_num_3
        {
            get
            {

                if (_gsm_Mobile_num_3 == null)
                {
                    _gsm_Mobile_num_3 = new Mobile_num_3();
                }
                return _gsm_Mobile_num_3;
            }
        }
        private Mobile_num_4 _gsm_Mobile_num_4 = null;
        public Mobile_num_4 GSM_Mobile_num_4
        {
            get
            {

                if (_gsm_Mobile_num_4 == null)
                {
                    _gsm_Mobile_num_4 = new Mobile_num_4();
                }
                return _gsm_Mobile_num_4;
            }
        }
        private Mobile_num_5 _gsm_Mobile_num_5 = null;
        public Mobile_num_5 GSM_Mobile_num_5
        {
            get
            {

                if (_gsm_Mobile_num_5 == null)
                {
                    _gsm_Mobile_num_5 = new Mobile_num_5();
                }
                return _gsm_Mobile_num_5;
            }
        }
        /// <summary>
        /// Same bare lazy creation as the mobile numbers. Nothing here validates or fills its
        /// content.
        /// </summary>
        private SMS_Service_center _gsm_SMS_Service_center = null;
        public SMS_Service_center GSM_SMS_Service_center
        {
            get
            {

                if (_gsm_SMS_Service_center == null)
                {
                    _gsm_SMS_Service_center = new SMS_Service_center();
                }
                return _gsm_SMS_Service_center;
            }
        }
        /// <summary>
        /// First of five numbered mail address variables. Each is an independent object with its
        /// own null check.
        /// </summary>
        private Mail_address_1 _gsm_Mail_address_1 = null;
        public Mail_address_1 GSM_Mail_address_1
        {
            get
            {

                if (_gsm_Mail_address_1 == null)
                {
                    _gsm_Mail_address_1 = new Mail_address_1();
                }
                return _gsm_Mail_address_1;
            }
        }
        private Mail_address_2 _gsm_Mail_address_2 = null;
        public Mail_address_2 GSM_Mail_address_2
        {
            get
            {

                if (_gsm_Mail_address_2 == null)
                {
                    _gsm_Mail_address_2 = new Mail_address_2();
                }
                return _gsm_Mail_address_2;
            }
        }
        private Mail_address_3 _gsm_Mail_address_3 = null;
        public Mail_address_3 GSM_Mail_address_3
        {
            get
            {

                if (_gsm_Mail_address_3 == null)
                {
                    _gsm_Mail_address_3 = new Mail_address_3();
                }
                return _gsm_Mail_address_3;
            }
        }
        private Mail_address_4 _gsm_Mail_address_4 = null;
        public Mail_address_4 GSM_Mail_address_4
        {
            get
            {

                if (_gsm_Mail_address_4 == null)
                {
                    _gsm_Mail_address_4 = new Mail_address_4();
                }
                return _gsm_Mail_address_4;
            }
        }
        private Mail_address_5 _gsm_Mail_address_5 = null;
        public Mail_address_5 GSM_Mail_address_5
        {
            get
            {

                if (_gsm_Mail_address_5 == null)
                {
                    _gsm_Mail_address_5 = new Mail_address_5();
                }
                return _gsm_Mail_address_5;
            }
        }
        /// <summary>
        /// Sender address kept separately from the five recipient variables above.
        /// </summary>
        private Mail_address_sender _gsm_Mail_address_sender = null;
        public Mail_address_sender GSM_Mail_address_sender
        {
            get
            {

                if (_gsm_Mail_address_sender == null)
                {
                    _gsm_Mail_address_sender = new Mail_address_sender();
                }
                return _gsm_Mail_address_sender;
            }
        }
        /// <summary>
        /// SMTP server, port, username and password are four separate lazily built objects. None of
        /// them reads or checks another.
        /// </summary>
        private SMTP_server _gsm_SMTP_server = null;
        public SMTP_server GSM_SMTP_server
        {
            get
            {

                if (_gsm_SMTP_server == null)
                {
                    _gsm_SMTP_server = new SMTP_server();
                }
                return _gsm_SMTP_server;
            }
        }

        /// <summary>
        /// Created on first access and kept for the life of the singleton, like every other GSM
        /// value.
        /// </summary>
        private SMTP_Port _gsm_SMTP_Port = null;
        public SMTP_Port GSM_SMTP_Port
        {
            get
            {

                if (_gsm_SMTP_Port == null)
                {
                    _gsm_SMTP_Port = new SMTP_Port();
                }
                return _gsm_SMTP_Port;
            }
        }

        private SMTP_username _gsm_SMTP_username = null;
        public SMTP_username GSM_SMTP_username
        {
            get
            {

                if (_gsm_SMTP_username == null)
                {
                    _gsm_SMTP_username = new SMTP_username();
                }
                return _gsm_SMTP_username;
            }
        }
        /// <summary>
        /// The field type is Smtp_password while the property is GSM_SMTP_password. The mismatched
        /// casing is as declared and must be used as written.
        /// </summary>
        private Smtp_password _gsm_SMTP_password = null;
        public Smtp_password GSM_SMTP_password
        {
            get
            {

                if (_gsm_SMTP_password == null)
                {
                    _gsm_SMTP_password = new Smtp_password();
                }
                return _gsm_SMTP_password;
            }
        }

        /// <summary>
        /// APN name, username and password are three independent objects. Nothing here checks them
        /// against one another.
        /// </summary>
        private APN _gsm_APN_Name = null;
        public APN GSM_APN_Name
        {
            get
            {

                if (_gsm_APN_Name == null)
                {
                    _gsm_APN_Name = new APN();
                }
                return _gsm_APN_Name;
            }
        }
        private APN_username _gsm_APN_username = null;
        public APN_username GSM_APN_username
        {
            get
            {

                if (_gsm_APN_username == null)
                {
                    _gsm_APN_username = new APN_username();
                }
                return _gsm_APN_username;
            }
        }
        private APN_password _gsm_APN_password = null;
        public APN_password GSM_APN_password
        {
            get
            {

                if (_gsm_APN_password == null)
                {
                    _gsm_APN_password = new APN_password();
                }
                return _gsm_APN_password;
            }
        }

        /// <summary>
        /// Same lazy pattern. The object is created on first read and never replaced afterwards.
        /// </summary>
        private SIM_PIN _gsm_SIM_PIN = null;
        public SIM_PIN GSM_SIM_PIN
        {
            get
            {

                if (_gsm_SIM_PIN == null)
                {
                    _gsm_SIM_PIN = new SIM_PIN();
                }
                return _gsm_SIM_PIN;
            }
        }

        /// <summary>
        /// Roaming setting object. No getter in this region takes part in ReadRamBundle.
        /// </summary>
        private En_data_roaming _gsm_En_data_roaming = null;
        public En_data_roaming GSM_En_data_roaming
        {
            get
            {

                if (_gsm_En_data_roaming == null)
                {
                    _gsm_En_data_roaming = new En_data_roaming();
                }
                return _gsm_En_data_roaming;
            }
        }

        /// <summary>
        /// SMS schedule triplet: Hours_sms, Days_of_Week_sms and Days_of_Month_sms are each built
        /// on demand, and nothing ties the three together.
        /// </summary>
        private Hours_sms _gsm_Hours_sms = null;
        public Hours_sms GSM_Hours_sms
        {
            get
            {

                if (_gsm_Hours_sms == null)
                {
                    _gsm_Hours_sms = new Hours_sms();
                }
                return _gsm_Hours_sms;
            }
        }

        /// <summary>
        /// Second member of the SMS schedule triplet.
        /// </summary>
        private Days_of_Week_sms _gsm_Days_of_Week_sms = null;
        public Days_of_Week_sms GSM_Days_of_Week_sms
        {
            get
            {

                if (_gsm_Days_of_Week_sms == null)
                {
                    _gsm_Days_of_Week_sms = new Days_of_Week_sms();
                }
                return _gsm_Days_of_Week_sms;
            }
        }
        private Days_of_Month_sms _gsm_Days_of_Month_sms = null;
        public Days_of_Month_sms GSM_Days_of_Month_sms
        {
            get
            {

                if (_gsm_Days_of_Month_sms == null)
                {
                    _gsm_Days_of_Month_sms = new Days_of_Month_sms();
                }
                return _gsm_Days_of_Month_sms;
            }
        }





        /// <summary>
        /// E-mail schedule triplet, with the same three-part shape as the SMS one. The objects are
        /// independent of their SMS counterparts.
        /// </summary>
        private Hours_email _gsm_Hours_email = null;
        public Hours_email GSM_Hours_email
        {
            get
            {

                if (_gsm_Hours_email == null)
                {
                    _gsm_Hours_email = new Hours_email();
                }
                return _gsm_Hours_email;
            }
        }
        private Days_of_Week_email _gsm_Days_of_Week_email = null;
        public Days_of_Week_email GSM_Days_of_Week_email
        {
            get
            {

                if (_gsm_Days_of_Week_email == null)
                {
                    _gsm_Days_of_Week_email = new Days_of_Week_email();
                }
                return _gsm_Days_of_Week_email;
            }
        }
        private Days_of_Month_email _gsm_Days_of_Month_email = null;
        public Days_of_Month_email GSM_Days_of_Month_email
        {
            get
            {

                if (_gsm_Days_of_Month_email == null)
                {
                    _gsm_Days_of_Month_email = new Days_of_Month_email();
                }
                return _gsm_Days_of_Month_email;
            }
        }





        /// <summary>
        /// Schedule triplet for mails with attachment, separate from the plain e-mail triplet
        /// above.
        /// </summary>
        private Hours_email_att _gsm_Hours_email_att = null;
        public Hours_email_att GSM_Hours_email_att
        {
            get
            {

                if (_gsm_Hours_email_att == null)
                {
                    _gsm_Hours_email_att = new Hours_email_att();
                }
                return _gsm_Hours_email_att;
            }
        }
        private Days_of_Week_email_att _gsm_Days_of_Week_email_att = null;
        public Days_of_Week_email_att GSM_Days_of_Week_email_att
        {
            get
            {

                if (_gsm_Days_of_Week_email_att == null)
                {
                    _gsm_Days_of_Week_email_att = new Days_of_Week_email_att();
                }
                return _gsm_Days_of_Week_email_att;
            }
        }
        private Days_of_Month_email_att _gsm_Days_of_Month_email_att = null;
        public Days_of_Month_email_att GSM_Days_of_Month_email_att
        {
            get
            {

                if (_gsm_Days_of_Month_email_att == null)
                {
                    _gsm_Days_of_Month_email_att = new Days_of_Month_email_att();
                }
                return _gsm_Days_of_Month_email_att;
            }
        }





        /// <summary>
        /// Schedule triplet for data. It is the fourth schedule set, built the same way as the SMS,
        /// e-mail and attachment sets.
        /// </summary>
        private Hours_Data _gsm_Hours_Data = null;
        public Hours_Data GSM_Hours_Data
        {
            get
            {

                if (_gsm_Hours_Data == null)
                {
                    _gsm_Hours_Data = new Hours_Data();
                }
                return _gsm_Hours_Data;
            }
        }
        private Days_of_Week_Data _gsm_Days_of_Week_Data = null;
        public Days_of_Week_Data GSM_Days_of_Week_Data
        {
            get
            {

                if (_gsm_Days_of_Week_Data == null)
                {
                    _gsm_Days_of_Week_Data = new Days_of_Week_Data();
                }
                return _gsm_Days_of_Week_Data;
            }
        }
        private Days_of_Month_Data _gsm_Days_of_Month_Data = null;
        public Days_of_Month_Data GSM_Days_of_Month_Data
        {
            get
            {

                if (_gsm_Days_of_Month_Data == null)
                {
                    _gsm_Days_of_Month_Data = new Days_of_Month_Data();
                }
                return _gsm_Days_of_Month_Data;
            }
        }


        /// <summary>
        /// FTP server, username and password are three independent objects, like the SMTP and APN
        /// groups.
        /// </summary>
        private FTP_server _gsm_FTP_server = null;
        public FTP_server GSM_FTP_server
        {
            get
            {

                if (_gsm_FTP_server == null)
                {
                    _gsm_FTP_server = new FTP_server();
                }
                return _gsm_FTP_server;
            }
        }
        private FTP_username _gsm_FTP_username = null;
        public FTP_username GSM_FTP_username
        {
            get
            {

                if (_gsm_FTP_username == null)
                {
                    _gsm_FTP_username = new FTP_username();
                }
                return _gsm_FTP_username;
            }
        }
        private FTP_password _gsm_FTP_password = null;
        public FTP_password GSM_FTP_password
        {
            get
            {

                if (_gsm_FTP_password == null)
                {
                    _gsm_FTP_password = new FTP_password();
                }
                return _gsm_FTP_password;
            }
        }

        /// <summary>
        /// Three numbered FTP work directory variables, each created on its own first access.
        /// </summary>
        private FTP_workdir_1 _gsm_FTP_workdir_1 = null;
        public FTP_workdir_1 GSM_FTP_workdir_1
        {
            get
            {

                if (_gsm_FTP_workdir_1 == null)
                {
                    _gsm_FTP_workdir_1 = new FTP_workdir_1();
                }
                return _gsm_FTP_workdir_1;
            }
        }
        private FTP_workdir_2 _gsm_FTP_workdir_2 = null;
        public FTP_workdir_2 GSM_FTP_workdir_2
        {
            get
            {

                if (_gsm_FTP_workdir_2 == null)
                {
                    _gsm_FTP_workdir_2 = new FTP_workdir_2();
                }
                return _gsm_FTP_workdir_2;
            }
        }
        private FTP_workdir_3 _gsm_FTP_workdir_3 = null;
        public FTP_workdir_3 GSM_FTP_workdir_3
        {
            get
            {

                if (_gsm_FTP_workdir_3 == null)
                {
                    _gsm_FTP_workdir_3 = new FTP_workdir_3();
                }
                return _gsm_FTP_workdir_3;
            }
        }

        /// <summary>
        /// Separate object with the same bare lazy creation. It is never added to any bundle.
        /// </summary>
        private Email_send_by_ftp _gsm_Email_send_by_ftp = null;
        public Email_send_by_ftp GSM_Email_send_by_ftp
        {
            get
            {

                if (_gsm_Email_send_by_ftp == null)
                {
                    _gsm_Email_send_by_ftp = new Email_send_by_ftp();
                }
                return _gsm_Email_send_by_ftp;
            }
        }
        /// <summary>
        /// Sensor and converter identifiers are two separate GSM objects, unrelated to the bundled
        /// info variables in the I/O region.
        /// </summary>
        private Sensor_ID _gsm_Sensor_ID = null;
        public Sensor_ID GSM_Sensor_ID
        {
            get
            {

                if (_gsm_Sensor_ID == null)
                {
                    _gsm_Sensor_ID = new Sensor_ID();
                }
                return _gsm_Sensor_ID;
            }
        }

        private Converter_ID _gsm_Converter_ID = null;
        public Converter_ID GSM_Converter_ID
        {
            get
            {

                if (_gsm_Converter_ID == null)
                {
                    _gsm_Converter_ID = new Converter_ID();
                }
                return _gsm_Converter_ID;
            }
        }
        
        /// <summary>
        /// Same pattern. Nothing here acts on the object's value when it changes.
        /// </summary>
        private Enable_remote_update _gsm_Enable_remote_update = null;
        public Enable_remote_update GSM_Enable_remote_update
        {
            get
            {

                if (_gsm_Enable_remote_update == null)
                {
                    _gsm_Enable_remote_update = new Enable_remote_update();
                }
                return _gsm_Enable_remote_update;
            }
        }

        /// <summary>
        /// Property and type keep the spelling Connecteted. Bindings must use
        /// GSM_Operator_Connecteted exactly.
        /// </summary>
        private Operator_Connecteted _gsm_Operator_Connecteted = null;
        public Operator_Connecteted GSM_Operator_Connecteted
        {
            get
            {

                if (_gsm_Operator_Connecteted == null)
                {
                    _gsm_Operator_Connecteted = new Operator_Connecteted();
                }
                return _gsm_Operator_Connecteted;
            }
        }
        /// <summary>
        /// Read-only from here: the getter hands out the object, and filling its value is left to
        /// whoever holds it.
        /// </summary>
        private Signal_strength _gsm_Signal_strength = null;
        public Signal_strength GSM_Signal_strength
        {
            get
            {

                if (_gsm_Signal_strength == null)
                {
                    _gsm_Signal_strength = new Signal_strength();
                }
                return _gsm_Signal_strength;
            }
        }
        private Operator_name _gsm_Operator_name = null;
        public Operator_name GSM_Operator_name
        {
            get
            {

                if (_gsm_Operator_name == null)
                {
                    _gsm_Operator_name = new Operator_name();
                }
                return _gsm_Operator_name;
            }
        }
        /// <summary>
        /// Mail body, attachment and the two send objects are four separate variables, and nothing
        /// here orders their use.
        /// </summary>
        private Mail_Body _gsm_Mail_Body = null;
        public Mail_Body GSM_Mail_Body
        {
            get
            {

                if (_gsm_Mail_Body == null)
                {
                    _gsm_Mail_Body = new Mail_Body();
                }
                return _gsm_Mail_Body;
            }
        }
        private Mail_Attachment _gsm_Mail_Attachment = null;
        public Mail_Attachment GSM_Mail_Attachment
        {
            get
            {

                if (_gsm_Mail_Attachment == null)
                {
                    _gsm_Mail_Attachment = new Mail_Attachment();
                }
                return _gsm_Mail_Attachment;
            }
        }
        /// <summary>
        /// Mail_Send and Mail_Send_Attach (property GSM_Send_Attach) are distinct types with
        /// distinct fields.
        /// </summary>
        private Mail_Send _gsm_Mail_Send = null;
        public Mail_Send GSM_Mail_Send
        {
            get
            {

                if (_gsm_Mail_Send == null)
                {
                    _gsm_Mail_Send = new Mail_Send();
                }
                return _gsm_Mail_Send;
            }
        }
        private Mail_Send_Attach _gsm_Send_Attach = null;
        public Mail_Send_Attach GSM_Send_Attach
        {
            get
            {

                if (_gsm_Send_Attach == null)
                {
                    _gsm_Send_Attach = new Mail_Send_Attach();
                }
                return _gsm_Send_Attach;
            }
        }
        /// <summary>
        /// SMS body, send and sending status are three separate objects. Nothing here pairs a send
        /// object with its status object.
        /// </summary>
        private SMS_Body _gsm_SMS_Body = null;
        public SMS_Body GSM_SMS_Body
        {
            get
            {

                if (_gsm_SMS_Body == null)
                {
                    _gsm_SMS_Body = new SMS_Body();
                }
                return _gsm_SMS_Body;
            }
        }
        private SMS_Send _gsm_SMS_Send = null;
        public SMS_Send GSM_SMS_Send
        {
            get
            {

                if (_gsm_SMS_Send == null)
                {
                    _gsm_SMS_Send = new SMS_Send();
                }
                return _gsm_SMS_Send;
            }
        }
        /// <summary>
        /// The status objects for SMS and mail are plain lazily built variables. Nothing here polls
        /// or refreshes them.
        /// </summary>
        private SMS_Sending_Status _gsm_SMS_Sending_Status = null;
        public SMS_Sending_Status GSM_SMS_Sending_Status
        {
            get
            {

                if (_gsm_SMS_Sending_Status == null)
                {
                    _gsm_SMS_Sending_Status = new SMS_Sending_Status();
                }
                return _gsm_SMS_Sending_Status;
            }
        }
        private Mail_Sending_Status _gsm_Mail_Sending_Status = null;
        public Mail_Sending_Status GSM_Mail_Sending_Status
        {
            get
            {

                if (_gsm_Mail_Sending_Status == null)
                {
                    _gsm_Mail_Sending_Status = new Mail_Sending_Status();
                }
                return _gsm_Mail_Sending_Status;
            }
        }

        /// <summary>
        /// FTP and data connection tests each have a trigger object and a separate status object,
        /// declared below.
        /// </summary>
        private FTP_Test_Connection _gsm_FTP_Test_Connection = null;
        public FTP_Test_Connection GSM_FTP_Test_Connection
        {
            get
            {

                if (_gsm_FTP_Test_Connection == null)
                {
                    _gsm_FTP_Test_Connection = new FTP_Test_Connection();
                }
                return _gsm_FTP_Test_Connection;
            }
        }
        private Data_Test_Connection _gsm_Data_Test_Connection = null;
        public Data_Test_Connection GSM_Data_Test_Connection
        {
            get
            {

                if (_gsm_Data_Test_Connection == null)
                {
                    _gsm_Data_Test_Connection = new Data_Test_Connection();
                }
                return _gsm_Data_Test_Connection;
            }
        }
        private FTP_Test_Status _gsm_FTP_Test_Status = null;
        public FTP_Test_Status GSM_FTP_Test_Status
        {
            get
            {

                if (_gsm_FTP_Test_Status == null)
                {
                    _gsm_FTP_Test_Status = new FTP_Test_Status();
                }
                return _gsm_FTP_Test_Status;
            }
        }
        private Data_Test_Status _gsm_Data_Test_Status = null;
        public Data_Test_Status GSM_Data_Test_Status
        {
            get
            {

                if (_gsm_Data_Test_Status == null)
                {
                    _gsm_Data_Test_Status = new Data_Test_Status();
                }
                return _gsm_Data_Test_Status;
            }
        }
        /// <summary>
        /// Sync and get date/time are two distinct objects, each with its own null check.
        /// </summary>
        private Sync_Date_Time _gsm_Sync_Date_Time = null;
        public Sync_Date_Time GSM_Sync_Date_Time
        {
            get
            {

                if (_gsm_Sync_Date_Time == null)
                {
                    _gsm_Sync_Date_Time = new Sync_Date_Time();
                }
                return _gsm_Sync_Date_Time;
            }
        }
        private Get_Date_Time _gsm_Get_Date_Time = null;
        public Get_Date_Time GSM_Get_Date_Time
        {
            get
            {

                if (_gsm_Get_Date_Time == null)
                {
                    _gsm_Get_Date_Time = new Get_Date_Time();
                }
                return _gsm_Get_Date_Time;
            }
        }
        /// <summary>
        /// The modem reset, modem shutdown and EEPROM reset variables are created like settings.
        /// Reading a property only builds the object.
        /// </summary>
        private Modem_Reset _gsm_Modem_Reset = null;
        public Modem_Reset GSM_Modem_Reset
        {
            get
            {

                if (_gsm_Modem_Reset == null)
                {
                    _gsm_Modem_Reset = new Modem_Reset();
                }
                return _gsm_Modem_Reset;
            }
        }
        private Modem_shutdown _gsm_Modem_shutdown = null;
        public Modem_shutdown GSM_Modem_shutdown
        {
            get
            {

                if (_gsm_Modem_shutdown == null)
                {
                    _gsm_Modem_shutdown = new Modem_shutdown();
                }
                return _gsm_Modem_shutdown;
            }
        }
        private RESET_EEprom _gsm_Reset_Eeprom = null;
        public RESET_EEprom GSM_Reset_Eeprom
        {
            get
            {

                if (_gsm_Reset_Eeprom == null)
                {
                    _gsm_Reset_Eeprom = new RESET_EEprom();
                }
                return _gsm_Reset_Eeprom;
            }
        }
        /// <summary>
        /// The property and its type share the name GSM_Status. In new GSM_Status() the name
        /// resolves to the type, as C# does when a member is named after its own type.
        /// </summary>
        private GSM_Status _gsm_Status = null;
        public GSM_Status GSM_Status
        {
            get
            {

                if (_gsm_Status == null)
                {
                    // Built once, like the other GSM values. InitMeasureBundles does not reset it.
                    _gsm_Status = new GSM_Status();
                }
                return _gsm_Status;
            }
        }
        // GSM board values read with ReadGSMTest.
        private WritableDataTargetVariable _gsm_system_info = null;
        /// <summary>
        /// Exposed as the base type WritableDataTargetVariable, not its concrete type, so callers
        /// see only the base members unless they cast.
        /// </summary>
        public WritableDataTargetVariable GSM_System_Info
        {
            get
            {
                if (_gsm_system_info == null)
                {
                    // The concrete System_Info is stored in a base-typed field. Assigning it
                    // compiles only because System_Info derives from WritableDataTargetVariable.
                    _gsm_system_info = new System_Info();
                }
                return _gsm_system_info;
            }
        }
        private WritableDataTargetVariable _gsm_modeminfo = null;
        /// <summary>
        /// Same base-typed exposure as GSM_System_Info, with Modem_Info as the concrete object.
        /// </summary>
        public WritableDataTargetVariable GSM_ModemInfo
        {
            get
            {
                if (_gsm_modeminfo == null)
                {
                    _gsm_modeminfo = new Modem_Info();
                }
                return _gsm_modeminfo;
            }
        }
        private WritableDataTargetVariable _gsm_ip_address = null;
        public WritableDataTargetVariable GSM_IP_Address
        {
            get
            {
                if (_gsm_ip_address == null)
                {
                    _gsm_ip_address = new IP_Address();
                }
                return _gsm_ip_address;
            }
        }
        /// <summary>
        /// Last event and last log are two separate base-typed variables, each created on first
        /// read.
        /// </summary>
        private WritableDataTargetVariable _gsm_lastevent = null;
        public WritableDataTargetVariable GSM_LastEvent
        {
            get
            {
                if (_gsm_lastevent == null)
                {
                    _gsm_lastevent = new Last_Event();
                }
                return _gsm_lastevent;
            }
        }
        private WritableDataTargetVariable _gsm_lastlog = null;
        public WritableDataTargetVariable GSM_LastLog
        {
            get
            {
                if (_gsm_lastlog == null)
                {
                    _gsm_lastlog = new Last_Log();
                }
                return _gsm_lastlog;
            }
        }
        /// <summary>
        /// Last variable of the base-typed group. Like the rest of that group, it is never bundled.
        /// </summary>
        private WritableDataTargetVariable _gsm_datalogmemoryinfo = null;
        public WritableDataTargetVariable GSM_DataLogMemoryInfo
        {
            get
            {
                if (_gsm_datalogmemoryinfo == null)
                {
                    _gsm_datalogmemoryinfo = new DataLog_Memory_Info();
                }
                return _gsm_datalogmemoryinfo;
            }
        }
        /// <summary>
        /// Getter only, so the collection object never changes once created. Its contents can be
        /// refilled with AddRange, which raises one Reset instead of one Add per item.
        /// </summary>
        private ObservableRangeCollection<NetworkInfo> _gsm_AvaiableNetworks = null;
        public ObservableRangeCollection<NetworkInfo> GSM_AvaiableNetworks
        {
            get
            {
                if (_gsm_AvaiableNetworks == null)
                {
                    // Starts empty. Bindings attached now keep working after later AddRange calls,
                    // because the instance stays the same.
                    _gsm_AvaiableNetworks = new ObservableRangeCollection<NetworkInfo>();
                }
                return _gsm_AvaiableNetworks;
            }
        }
        /// <summary>
        /// Getter-only collection of ILogRecord, kept for the life of the singleton.
        /// </summary>
        private ObservableRangeCollection<ILogRecord> _gsm_LogRecords = null;
        public ObservableRangeCollection<ILogRecord> GSM_LogRecords
        {
            get
            {
                if (_gsm_LogRecords == null)
                {
                    _gsm_LogRecords = new ObservableRangeCollection<ILogRecord>();
                }
                return _gsm_LogRecords;
            }
        }
        /// <summary>
        /// Has no initializer and no lazy creation, so it is null until the setter assigns it.
        /// </summary>
        private ILogRecord _gsm_LastSavedLogLine;
        public ILogRecord GSM_LastSavedLogLine
        {
            // Returns the field directly. Unlike the collection getters, this can return null.
            get { return _gsm_LastSavedLogLine; }
            set
            {
                // ILogRecord is an interface, so != compares references. A different object with
                // equal content still notifies, and so does setting null after a value.
                if (value != _gsm_LastSavedLogLine)
                {
                    _gsm_LastSavedLogLine = value;
                    OnPropertyChanged("GSM_LastSavedLogLine");
                }
            }
        }
        #endregion
        /// <summary>
        /// Event log lines for the download view. The collection is created on first access and
        /// then kept.
        /// </summary>
        private BeginInvokeOC<EventLogLine> _events = null;
        /// <summary>
        /// Getter only. Once built, the instance is fixed and tied to the dispatcher captured at
        /// that time.
        /// </summary>
        public BeginInvokeOC<EventLogLine> Events
        {
            get
            {
                if (_events == null)
                {
                    // Application.Current must already exist at first access. Without it, reading
                    // .Dispatcher throws NullReferenceException, for example in a test run with no
                    // WPF Application. The collection is tied to the UI dispatcher whichever
                    // thread touches it first.
                    _events = new BeginInvokeOC<EventLogLine>(Application.Current.Dispatcher);
                }
                // Later reads return the cached collection and do not touch Application.Current
                // again.
                return _events;
            }
        }
        private BeginInvokeOC<DataLogLine> _dataRecords = null;
        /// <summary>
        /// Sibling of Events with DataLogLine items. It has no setter, so its instance cannot be
        /// swapped.
        /// </summary>
        public BeginInvokeOC<DataLogLine> DataRecords
        {
            get
            {
                if (_dataRecords == null)
                {
                    // Same rule as Events. It needs Application.Current on first access and is
                    // bound to its dispatcher.
                    _dataRecords = new BeginInvokeOC<DataLogLine>(Application.Current.Dispatcher);
                }
                // Returns the one collection built on first access. No other code here replaces
                // it.
                return _dataRecords;
            }
        }
        private ObservableRangeCollection<DataLogLine> _dataLogRecords = null;
        /// <summary>
        /// Unlike DataRecords, this collection can be replaced wholesale, and the setter notifies
        /// so bindings follow the new instance.
        /// </summary>
        public ObservableRangeCollection<DataLogLine> DataLogRecords
        {
            get
            {
                if (_dataLogRecords == null)
                {
                    // Example: after DataLogRecords = null, the next read builds a new empty
                    // collection here without calling OnPropertyChanged, so bindings still refer
                    // to the old one.
                    _dataLogRecords = new ObservableRangeCollection<DataLogLine>();
                }
                return _dataLogRecords;
            }
            set
            {
                // Collections compare by reference, so assigning the same instance again is silent
                // even if its contents changed in between.
                if (value != _dataLogRecords)
                {
                    _dataLogRecords = value;
                    // The literal has to match the property name for bound views to rebind to the
                    // new collection.
                    OnPropertyChanged("DataLogRecords");
                }
            }
        }
        private ObservableRangeCollection<Protocol.MBDataLogLine> _dataLogRecordsMB = null;
        /// <summary>
        /// Getter only, unlike DataLogRecords, so this collection instance is fixed once created.
        /// </summary>
        public ObservableRangeCollection<Protocol.MBDataLogLine> DataLogRecordsMB
        {
            get
            {
                if (_dataLogRecordsMB == null)
                {
                    // Starts empty, and AddRange can fill it later with one Reset notification.
                    _dataLogRecordsMB = new ObservableRangeCollection<Protocol.MBDataLogLine>();
                }
                return _dataLogRecordsMB;
            }
        }

        /// <summary>
        /// The download state fields below start at their language defaults until a setter runs.
        /// That means 0 for the uint rows and counters, and false for every button flag, so all
        /// buttons start disabled. SyncMessage and SyncTimeLeftStr start as null, and SyncTimeLeft
        /// starts as DateTime.MinValue.
        /// </summary>
        private uint _lowestDownloadedRow;
        /// <summary>
        /// Each backing field from here to _settingsBtnEnabled is written only by its own setter
        /// within this class.
        /// </summary>
        private uint _highestDownloadedRow;
        private uint _firstMissedRow;
        /// <summary>
        /// Backing field for FirstMissedRow. As a uint it cannot hold a negative value.
        /// </summary>
        private uint _missedRowNumber;
        private uint _missedRowNumberTotal;
        /// <summary>
        /// Backing field for SyncRunning, false until set.
        /// </summary>
        private bool _syncRunning;
        /// <summary>
        /// Defaults to OldData, the first enum member, until set.
        /// </summary>
        private LogSyncMode _syncMode;
        /// <summary>
        /// Both Visibility fields default to Visibility.Visible, the enum's zero value. The panels
        /// are therefore shown until a setter hides them.
        /// </summary>
        private Visibility _downloadDataVisibility;
        /// <summary>
        /// Backing field for SyncPanelVisibility, which is independent of DownloadDataVisibility.
        /// </summary>
        private Visibility _syncPanelVisibility;
        private uint _syncBarMax;
        private uint _syncBarValue;
        private string _syncMessage;
        /// <summary>
        /// Backing field for SyncTimeLeft. It is not linked to _syncTimeLeftStr.
        /// </summary>
        private DateTime _syncTimeLeft;
        private string _syncTimeLeftStr;
        private bool _resetSyncButtonEnabled;
        private bool _addRowButtonEnabled;
        private bool _syncButtonEnabled;
        private bool _pauseSyncButtonEnabled;
        private bool _stopSyncButtonEnabled;
        /// <summary>
        /// Last of the button flags. Like the others it is false by default.
        /// </summary>
        private bool _settingsBtnEnabled;

        #region Utility Data

        /// <summary>
        /// Every property in this region sets its field and raises PropertyChanged only when the
        /// new value differs. Assigning the same value again is silent, so bindings are not
        /// refreshed needlessly.
        /// </summary>
        public uint LowestDownloadedRow
        {
            get { return _lowestDownloadedRow; }
            set
            {
                // Without this guard, each repeated assignment during a download would push a
                // change notification to the UI.
                if (value != _lowestDownloadedRow)
                {
                    _lowestDownloadedRow = value;
                    // The string must match the property name exactly, or bound controls never see
                    // the change. Renaming the property without updating this literal silently
                    // breaks the binding.
                    OnPropertyChanged("LowestDownloadedRow");
                }

            }
        }
        /// <summary>
        /// Same guarded setter pattern. Nothing here keeps HighestDownloadedRow at or above
        /// LowestDownloadedRow.
        /// </summary>
        public uint HighestDownloadedRow
        {
            get { return _highestDownloadedRow; }
            set
            {
                if (value != _highestDownloadedRow)
                {
                    _highestDownloadedRow = value;
                    // Example: from 0, setting 120 stores it and notifies once, and setting 120
                    // again does nothing.
                    OnPropertyChanged("HighestDownloadedRow");
                }
            }
        }
        /// <summary>
        /// Independent uint. It is not derived from the lowest or highest downloaded row.
        /// </summary>
        public uint FirstMissedRow
        {
            get { return _firstMissedRow; }
            set
            {
                if (value != _firstMissedRow)
                {
                    _firstMissedRow = value;
                    OnPropertyChanged("FirstMissedRow");
                }
            }
        }
        /// <summary>
        /// MissedRowNumber and MissedRowNumberTotal are separate values, and neither setter updates
        /// the other.
        /// </summary>
        public uint MissedRowNumber
        {
            get { return _missedRowNumber; }
            set
            {
                if (value != _missedRowNumber)
                {
                    _missedRowNumber = value;
                    OnPropertyChanged("MissedRowNumber");
                }
            }
        }
        /// <summary>
        /// Holds a total set by callers. The other row counters do not feed into it.
        /// </summary>
        public uint MissedRowNumberTotal
        {
            get { return _missedRowNumberTotal; }
            set
            {
                if (value != _missedRowNumberTotal)
                {
                    _missedRowNumberTotal = value;
                    OnPropertyChanged("MissedRowNumberTotal");
                }
            }
        }
        /// <summary>
        /// Plain flag with no side effects. Setting it does not enable or disable any of the button
        /// properties; callers have to set those separately.
        /// </summary>
        public bool SyncRunning
        {
            get { return _syncRunning; }
            set
            {
                // Bools compare by value, so only a real flip from false to true or back calls
                // OnPropertyChanged.
                if (value != _syncRunning)
                {
                    _syncRunning = value;
                    OnPropertyChanged("SyncRunning");
                }
            }
        }


        /// <summary>
        /// Setter accepts any LogSyncMode value. A cast such as (LogSyncMode)7 has no range check
        /// and is stored and announced.
        /// </summary>
        public LogSyncMode SyncMode
        {
            get { return _syncMode; }
            set
            {
                // Enum values compare by underlying number. Switching from OldData to MissingData
                // notifies once.
                if (value != _syncMode)
                {
                    _syncMode = value;
                    OnPropertyChanged("SyncMode");
                }
            }
        }
        /// <summary>
        /// Visibility has three values. Going from the default Visible to Collapsed or Hidden
        /// stores the value and notifies.
        /// </summary>
        public Visibility DownloadDataVisibility
        {
            get { return _downloadDataVisibility; }
            set
            {
                if (value != _downloadDataVisibility)
                {
                    _downloadDataVisibility = value;
                    OnPropertyChanged("DownloadDataVisibility");
                }
            }
        }

        /// <summary>
        /// Independent of DownloadDataVisibility. Hiding one panel does not hide the other.
        /// </summary>
        public Visibility SyncPanelVisibility
        {
            get { return _syncPanelVisibility; }
            set
            {
                if (value != _syncPanelVisibility)
                {
                    _syncPanelVisibility = value;
                    OnPropertyChanged("SyncPanelVisibility");
                }
            }
        }

        /// <summary>
        /// SyncBarMax and SyncBarValue are independent. Nothing here keeps SyncBarValue at or below
        /// SyncBarMax, and both start at 0.
        /// </summary>
        public uint SyncBarMax
        {
            get { return _syncBarMax; }
            set
            {
                if (value != _syncBarMax)
                {
                    _syncBarMax = value;
                    OnPropertyChanged("SyncBarMax");
                }
            }
        }

        /// <summary>
        /// A value above SyncBarMax is accepted and notified like any other.
        /// </summary>
        public uint SyncBarValue
        {
            get { return _syncBarValue; }
            set
            {
                // Example: with SyncBarMax at 0 and SyncBarValue set to 5, both are stored as they
                // are, and nothing clamps them.
                if (value != _syncBarValue)
                {
                    _syncBarValue = value;
                    OnPropertyChanged("SyncBarValue");
                }
            }
        }

        public string SyncMessage
        {
            get { return _syncMessage; }
            set
            {
                // For strings, != compares contents, not references. An equal string built
                // elsewhere does not raise a notification. Going from null to "" does raise one.
                if (value != _syncMessage)
                {
                    _syncMessage = value;
                    OnPropertyChanged("SyncMessage");
                }
            }
        }

        public DateTime SyncTimeLeft
        {
            get { return _syncTimeLeft; }
            set
            {
                // DateTime equality compares ticks only. Two values with the same ticks but a
                // different Kind count as equal and raise no notification.
                if (value != _syncTimeLeft)
                {
                    _syncTimeLeft = value;
                    OnPropertyChanged("SyncTimeLeft");
                }
            }
        }
        /// <summary>
        /// Kept separately from SyncTimeLeft. Setting either one does not update the other, so
        /// callers must keep them in step.
        /// </summary>
        public string SyncTimeLeftStr
        {
            // Starts as null. Setting "" from null notifies, because null and "" differ.
            get { return _syncTimeLeftStr; }
            set
            {
                if (value != _syncTimeLeftStr)
                {
                    _syncTimeLeftStr = value;
                    OnPropertyChanged("SyncTimeLeftStr");
                }
            }
        }

        /// <summary>
        /// The button flags are independent booleans. No combination is enforced here, so several
        /// can be enabled at once.
        /// </summary>
        public bool ResetSyncButtonEnabled
        {
            get { return _resetSyncButtonEnabled; }
            set
            {
                if (value != _resetSyncButtonEnabled)
                {
                    _resetSyncButtonEnabled = value;
                    OnPropertyChanged("ResetSyncButtonEnabled");
                }
            }
        }
        /// <summary>
        /// Independent flag. Enabling the add-row button changes none of the sync buttons.
        /// </summary>
        public bool AddRowButtonEnabled
        {
            get { return _addRowButtonEnabled; }
            set
            {
                if (value != _addRowButtonEnabled)
                {
                    _addRowButtonEnabled = value;
                    OnPropertyChanged("AddRowButtonEnabled");
                }
            }
        }
        /// <summary>
        /// Same guarded bool setter. Nothing here disables it while SyncRunning is true.
        /// </summary>
        public bool SyncButtonEnabled
        {
            get { return _syncButtonEnabled; }
            set
            {
                if (value != _syncButtonEnabled)
                {
                    _syncButtonEnabled = value;
                    OnPropertyChanged("SyncButtonEnabled");
                }
            }
        }
        /// <summary>
        /// Pause and stop flags are separate. Setting one leaves the other as it was.
        /// </summary>
        public bool PauseSyncButtonEnabled
        {
            get { return _pauseSyncButtonEnabled; }
            set
            {
                if (value != _pauseSyncButtonEnabled)
                {
                    _pauseSyncButtonEnabled = value;
                    OnPropertyChanged("PauseSyncButtonEnabled");
                }
            }
        }
        /// <summary>
        /// Notifies only on a real change, like every setter in this region.
        /// </summary>
        public bool StopSyncButtonEnabled
        {
            get { return _stopSyncButtonEnabled; }
            set
            {
                if (value != _stopSyncButtonEnabled)
                {
                    _stopSyncButtonEnabled = value;
                    OnPropertyChanged("StopSyncButtonEnabled");
                }
            }
        }

        /// <summary>
        /// Spelled SettingsBtnEnabled, not ...ButtonEnabled like its neighbours. Bindings have to
        /// use this exact name.
        /// </summary>
        public bool SettingsBtnEnabled
        {
            get { return _settingsBtnEnabled; }
            set
            {
                if (value != _settingsBtnEnabled)
                {
                    _settingsBtnEnabled = value;
                    OnPropertyChanged("SettingsBtnEnabled");
                }
            }
        }
        /// <summary>
        /// Declared next to its property rather than in the block above. It is false by default, so
        /// bin export starts disabled.
        /// </summary>
        private bool _binExportEnabled;
        /// <summary>
        /// Same guarded bool setter as the button flags. It raises OnPropertyChanged only on a
        /// change.
        /// </summary>
        public bool BinExportEnabled
        {
            get { return _binExportEnabled; }
            set
            {
                if (value != _binExportEnabled)
                {
                    _binExportEnabled = value;
                    OnPropertyChanged("BinExportEnabled");
                }
            }
        }
        /// <summary>
        /// A string kept separately from LowestDownloadedRow. Setting the row does not update this
        /// text.
        /// </summary>
        private string _lowestDownloadedRowDateTime;
        public string LowestDownloadedRowDateTime
        {
            get { return _lowestDownloadedRowDateTime; }
            set
            {
                if (value != _lowestDownloadedRowDateTime)
                {
                    _lowestDownloadedRowDateTime = value;
                    OnPropertyChanged("LowestDownloadedRowDateTime");
                }
            }
        }
        /// <summary>
        /// The highest row's date text is likewise a separate string from HighestDownloadedRow, and
        /// callers keep the two in step.
        /// </summary>
        private string _highestDownloadedRowDateTime;
        public string HighestDownloadedRowDateTime
        {
            get { return _highestDownloadedRowDateTime; }
            set
            {
                if (value != _highestDownloadedRowDateTime)
                {
                    _highestDownloadedRowDateTime = value;
                    OnPropertyChanged("HighestDownloadedRowDateTime");
                }
            }
        }
        /// <summary>
        /// Third log collection, with the same creation rule as Events. It needs
        /// Application.Current on first access and is bound to the UI dispatcher.
        /// </summary>
        private BeginInvokeOC<BslLogLine> _bslRecords = null;
        /// <summary>
        /// Getter only, so the BslLogLine collection is fixed once built.
        /// </summary>
        public BeginInvokeOC<BslLogLine> BslRecords
        {
            get
            {
                if (_bslRecords == null)
                {
                    // Reads Application.Current.Dispatcher only on this first access, like Events
                    // and DataRecords.
                    _bslRecords = new BeginInvokeOC<BslLogLine>(Application.Current.Dispatcher);
                }
                return _bslRecords;
            }
        }
        /// <summary>
        /// Two modes selectable through SyncMode. OldData is value 0 and is therefore the default.
        /// </summary>
        public enum LogSyncMode
        {
            /// <summary>
            /// Value 0. A SyncMode that was never set reports this member.
            /// </summary>
            OldData,
            /// <summary>
            /// Value 1. Inserting a member before OldData would change which mode an unset SyncMode
            /// reports.
            /// </summary>
            MissingData
        }

        #endregion

        #region Read Var Commanda

        /// <summary>
        /// Public and null until InitMeasureBundles runs, or until a getter from the matching group
        /// creates the bundle through AddVarToBundle. Outside code can also replace these fields
        /// directly. ReadRamBundle returns whatever each field holds at that moment.
        /// </summary>
        public ReadVarBundle _ramMeasBundleCmd = null;
        /// <summary>
        /// Holds the four-variable others bundle with BundleId 0x10001 after InitMeasureBundles.
        /// </summary>
        public ReadVarBundle _ramOthersBundleCmd = null;
        /// <summary>
        /// Holds the three-variable temperature and pressure bundle with BundleId 0x10002 after
        /// InitMeasureBundles.
        /// </summary>
        public ReadVarBundle _ramT1T2PressBundleCmd = null;
        /// <summary>
        /// Holds the four Bluetooth/RS485 variables with BundleId 0x10003 after InitMeasureBundles.
        /// </summary>
        public ReadVarBundle _ramBluetoothRS485Cmd = null;
        /// <summary>
        /// Holds the twenty I/O variables with BundleId 0x8000 after InitMeasureBundles.
        /// </summary>
        public ReadVarBundle _ioVariablesBundleCmd = null;

        /// <summary>
        /// Builds all five bundles from scratch and assigns a fresh instance to every bundled field
        /// and to _hW_Version. It has to run before ReadRamBundle, or ReadRamBundle calls
        /// setPortHandler on a null field. Calling it again discards the previous bundles and
        /// variables. These getters raise no PropertyChanged, so views that already hold the old
        /// instances keep showing them.
        /// </summary>
        public void InitMeasureBundles()
        {
            //Ram Measure Bundle
            _ramMeasBundleCmd = new ReadVarBundle();
            // Each BundleId here must equal the matching case label in ReadRamBundle. A bundle
            // built with an id that no case matches can never be fetched by id.
            _ramMeasBundleCmd.BundleId = 0x10000;
            // Overwrites the field even if a getter already created it. Any instance handed out
            // before this call is dropped from the bundle.
            _flowrateMS = new FRATE_MS();
            // The bundle already exists here, so AddVarToBundle only adds and ignores its
            // onCreateBundleId default. Creating the bundle and setting BundleId before any add
            // keeps it from becoming a BundleId 0 bundle.
            AddVarToBundle(ref _ramMeasBundleCmd, _flowrateMS);
            // Same FRATE_UTTB type as the FlowRateTU getter; only the qualified spelling differs.
            _flowrateTU = new UniversalConnect.StdCommands.FRATE_UTTB();
            // Adds the freshly built FRATE_UTTB instance, not the one a getter may have made
            // earlier.
            AddVarToBundle(ref _ramMeasBundleCmd, _flowrateTU);
            _flowRatePERC = new FRATE_PERC();
            // Each variable is created just before it is added, so the field and the bundle entry
            // refer to the same new object.
            AddVarToBundle(ref _ramMeasBundleCmd, _flowRatePERC);
            _icoil_mA = new ICOIL_MA();
            AddVarToBundle(ref _ramMeasBundleCmd, _icoil_mA);
            _tpAccM3 = new TPACC_M3();
            AddVarToBundle(ref _ramMeasBundleCmd, _tpAccM3);
            _tnAccM3 = new TNACC_M3();
            AddVarToBundle(ref _ramMeasBundleCmd, _tnAccM3);
            _ppAccM3 = new PPACC_M3();
            AddVarToBundle(ref _ramMeasBundleCmd, _ppAccM3);
            _pnAccM3 = new PNACC_M3();
            // After the eight additions, the measurement bundle holds up to eight entries, one for
            // each distinct Name.
            AddVarToBundle(ref _ramMeasBundleCmd, _pnAccM3);


            //Ram Others Bundle
            _ramOthersBundleCmd = new ReadVarBundle();
            // The "others" bundle holds event count, last log row, firmware version and firmware
            // revision.
            _ramOthersBundleCmd.BundleId = 0x10001;
            // GSM values, log collections and download-state fields are untouched by this method.
            // Only bundled variables and _hW_Version are rebuilt.
            _eventsCount = new EVENTS_COUNT();
            AddVarToBundle(ref _ramOthersBundleCmd, _eventsCount);
            _logLastRow = new LOG_LAST_ROW();
            AddVarToBundle(ref _ramOthersBundleCmd, _logLastRow);
            _fwVersion = new FW_VER();
            AddVarToBundle(ref _ramOthersBundleCmd, _fwVersion);
            _fwRevision = new FW_REV();
            // Fourth entry of the others bundle. Bundle 0x10001 ends here.
            AddVarToBundle(ref _ramOthersBundleCmd, _fwRevision);
            // Reset alongside the others bundle but not added to it, matching the HW_Version
            // getter. Reading bundle 0x10001 leaves this variable untouched.
            _hW_Version = new HW_INFO();

            //Ram T1-T2-Press Bundle
            _ramT1T2PressBundleCmd = new ReadVarBundle();
            // Set before any add, so this bundle keeps 0x10002 and AddVarToBundle's creation
            // branch is never reached.
            _ramT1T2PressBundleCmd.BundleId = 0x10002;
            _temperatureT1 = new TEMP_T1();
            AddVarToBundle(ref _ramT1T2PressBundleCmd, _temperatureT1);
            _temperatureT2 = new TEMP_T2();
            AddVarToBundle(ref _ramT1T2PressBundleCmd, _temperatureT2);
            _pressureProbe = new PRESSURE();
            // Third and last addition. Bundle 0x10002 is complete after this call.
            AddVarToBundle(ref _ramT1T2PressBundleCmd, _pressureProbe);

            //Bluetooth Ram Bundle
            _ramBluetoothRS485Cmd = new ReadVarBundle();
            // Same order as the others: new bundle, BundleId, then adds.
            _ramBluetoothRS485Cmd.BundleId = 0x10003;
            _bluetoothRS485_HW_Version = new BT_HW_VER();
            AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_HW_Version);
            _bluetoothRS485_FW_Version = new BT_FW_VER();
            AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_FW_Version);
            _bluetoothRS485_FW_Revision = new BT_FW_REV();
            AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_FW_Revision);
            _bluetoothRS485_Status = new BT_STATUS();
            // Fourth Bluetooth/RS485 addition, which completes bundle 0x10003.
            AddVarToBundle(ref _ramBluetoothRS485Cmd, _bluetoothRS485_Status);


            //IO Variables Bundle
             _ioVariablesBundleCmd = new ReadVarBundle();
            // The I/O bundle uses 0x8000, outside the 0x10000 to 0x10003 range of the RAM bundles.
            // ReadRamBundle has a case for it all the same.
            _ioVariablesBundleCmd.BundleId = 0x8000;
            // First of twenty I/O variables. Each is created and then added in turn.
            _info_BoardModel = new INFO_BOARD_MODEL();
            AddVarToBundle(ref _ioVariablesBundleCmd, _info_BoardModel);
            _info_FwVersion = new INFO_FW_VER();
            AddVarToBundle(ref _ioVariablesBundleCmd, _info_FwVersion);
            _info_FwRevision = new INFO_FW_REV();
            AddVarToBundle(ref _ioVariablesBundleCmd, _info_FwRevision);
            _info_FwDate = new INFO_FW_DATE();
            AddVarToBundle(ref _ioVariablesBundleCmd, _info_FwDate);
            _web_IPAddress = new WEB_IP_ADDRESS();
            AddVarToBundle(ref _ioVariablesBundleCmd, _web_IPAddress);
            _web_MACAddress = new WEB_MAC_ADDRESS();
            AddVarToBundle(ref _ioVariablesBundleCmd, _web_MACAddress);
            _hms_ModuleState = new HMS_MODULE_STATE();
            AddVarToBundle(ref _ioVariablesBundleCmd, _hms_ModuleState);
            _hms_ConnectionState = new HMS_CONN_STATE();
            AddVarToBundle(ref _ioVariablesBundleCmd, _hms_ConnectionState);
            _daC161_State = new DAC161_STATE();
            AddVarToBundle(ref _ioVariablesBundleCmd, _daC161_State);
            _daC161_Out_mA = new DAC161_OUT_mA();
            // The DAC161 state and output are added one after the other, so they sit next to each
            // other in the bundle's insertion order.
            AddVarToBundle(ref _ioVariablesBundleCmd, _daC161_Out_mA);
            _system_TaskStates = new SYSTEM_TASK_STATES();
            AddVarToBundle(ref _ioVariablesBundleCmd, _system_TaskStates);
            _system_TaskErrors = new SYSTEM_TASK_ERRORS();
            AddVarToBundle(ref _ioVariablesBundleCmd, _system_TaskErrors);
            _system_DateTime = new SYSTEM_DATE_TIME();
            AddVarToBundle(ref _ioVariablesBundleCmd, _system_DateTime);
            _system_MB_Logs = new SYSTEM_MB_LOGS();
            AddVarToBundle(ref _ioVariablesBundleCmd, _system_MB_Logs);
            _system_MB_Events = new SYSTEM_MB_EVENTS();
            // SYSTEM_MB_EVENTS follows SYSTEM_MB_LOGS, and the four file system variables come
            // next.
            AddVarToBundle(ref _ioVariablesBundleCmd, _system_MB_Events);
            _fileSystem_Flags = new FILE_SYSTEM_FLAGS();
            AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_Flags);
            _fileSystem_FileCount = new FILE_SYSTEM_FILE_COUNT();
            AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_FileCount);
            _fileSystem_SavedLogs = new FILE_SYSTEM_SAVED_LOGS();
            AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_SavedLogs);
            _fileSystem_SavedEvents = new FILE_SYSTEM_SAVED_EVENTS();
            // Nineteenth I/O variable. Only the Bluetooth connection state remains.
            AddVarToBundle(ref _ioVariablesBundleCmd, _fileSystem_SavedEvents);
            _bluetooth_Connection_State = new BLUETOOTH_STATE();
            // Insertion order follows the order of these calls. Any reading that depends on
            // BundleSet order is governed by this sequence.
            AddVarToBundle(ref _ioVariablesBundleCmd, _bluetooth_Connection_State);
    }

    /// <summary>
    /// Returns the shared bundle for ID, after pointing it at portHandler. The same bundle object
    /// is returned on every call for a given ID. There is no copy per caller.
    /// </summary>
    public ReadVarBundle ReadRamBundle(uint ID, commPortHandler portHandler)
    {

        // Matches on the requested ID, not on the bundle's own BundleId. If a getter created a
        // bundle before InitMeasureBundles, ReadRamBundle(0x10000) returns it even though its
        // BundleId is 0.
        switch (ID)
        {

            case 0x10000:
                // setPortHandler changes the shared bundle. If two callers use different ports,
                // the handler from the most recent call applies to both.
                _ramMeasBundleCmd.setPortHandler(portHandler);
                    // The caller gets the field's object itself. A later InitMeasureBundles
                    // replaces the field, and callers keep the previous bundle, whose variables
                    // are no longer the ones the properties return.
                    return _ramMeasBundleCmd;

            // Others bundle: event count, last log row, firmware version and revision. It has no
            // HW_Version entry.
            case 0x10001:
                _ramOthersBundleCmd.setPortHandler(portHandler);
                return _ramOthersBundleCmd;
            // Temperatures T1 and T2 and the pressure probe come back together in this one bundle.
            case 0x10002:
                _ramT1T2PressBundleCmd.setPortHandler(portHandler);
                return _ramT1T2PressBundleCmd;

            // Bluetooth/RS485 bundle with its four variables.
            case 0x10003:
                _ramBluetoothRS485Cmd.setPortHandler(portHandler);
                    return _ramBluetoothRS485Cmd;

            // 0x8000 reaches the twenty-variable I/O bundle, the only case below the 0x10000
            // range.
            case 0x8000:
                _ioVariablesBundleCmd.setPortHandler(portHandler);
                    // Returns the shared I/O bundle with the handler from this call attached.
                    return _ioVariablesBundleCmd;

            }

        // Any ID without a case returns null, and so do 0 and the ids of the GSM values. Callers
        // must check the result before using it.
        return null;
    }

    /// <summary>
    /// Registers tVar in a bundle under tVar.Name, and creates the bundle first if the reference is
    /// null. All calls in this class pass the defaults, so a bundle created here gets BundleId 0
    /// and existing entries are never replaced.
    /// </summary>
    private void AddVarToBundle(ref ReadVarBundle varBundleCmd, ITargetVariable tVar, uint onCreateBundleId = 0, bool canReplace = false)
        {
            // The ref parameter lets the new bundle be written back into the caller's field.
            // Without it, the bundle would be built and then lost, and the next call would build
            // another.
            if (varBundleCmd == null)
            {
                // In this class's own call order this branch runs only when a getter adds before
                // InitMeasureBundles, because InitMeasureBundles creates each bundle before adding
                // to it.
                varBundleCmd = new ReadVarBundle();
                // onCreateBundleId applies only when a bundle is created here. An existing bundle
                // keeps its BundleId, whatever is passed.
                varBundleCmd.BundleId = onCreateBundleId;
            }

            // Names are the key, so two variables with the same Name cannot both be in one bundle.
            // With canReplace false, the second one is ignored without any error. The first
            // instance stays in the bundle, and the caller's field points to an object that no
            // read will update.
            if (!varBundleCmd.BundleSet.ContainsKey(tVar.Name))
            {
                // Example: adding FRATE_MS to an empty bundle stores one entry under its Name. A
                // later variable that reports the same Name goes to the else branch instead.
                varBundleCmd.BundleSet.Add(tVar.Name,tVar);
            }
            else
            {
                // With canReplace true, the new variable takes the old one's slot under the same
                // Name. The earlier instance stops being read through this bundle.
                if(canReplace)
                {
                    // Replacing by key keeps the entry count the same. Only the object stored
                    // under that Name changes.
                    varBundleCmd.BundleSet[tVar.Name] = tVar;
                }
               
            }
        }
        #endregion
    }
}
