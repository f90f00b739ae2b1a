/*
 * Prepares the program's per-user working environment and its temporary licence state.
 * ComboBoxInit fills the option lists that drop-downs bind to. DataSolutionInit creates the folder
 * tree under the local application data folder, imports data and settings according to a restore
 * mode, loads the network and log databases and resets many bound UI flags. In this file
 * SettingsFolder and DataFolder are assigned only inside their folder-check helpers, so the
 * licence methods, which build paths from SettingsFolder, expect DataSolutionInit to have run
 * first. Temporary licences are kept in an encrypted XML register that is decrypted to a file,
 * deserialized, and on update reserialized to a .tmp file and encrypted again. The remaining
 * methods keep only the new log rows whose timestamps do not appear in an older list, and supply
 * comparisons for sorting those rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Xml.Serialization;
using UniversalConnect;
using UniversalConnect.Memory;
using static UniversalConnect.Memory.Parameters;
using static UniversalConnect.Modbus.Protocol;
using UniversalConnect.StdCommands;
using UniversalConnect.Utility;
using WPFLocalizeExtension.Engine;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {

        // Tables for combo box
        public List<BluetoothDevice> PairedDevicesList = new List<BluetoothDevice>();


        // Version string for dataset names
        // --------------------------------
        private String version_rel = Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5).Replace('.', '_');

        // list of units for Flux
        public Dictionary<string, byte> FUnitsList = new Dictionary<string, byte>();

        // list of timebases for Flux
        public Dictionary<string, byte> FTimeBaselist = new Dictionary<string, byte>();

        // list of units for Logs
        public Dictionary<string, byte> LUnitsList = new Dictionary<string, byte>();

        // list of units for Temperature
        public Dictionary<string, bool> TUnitsList = new Dictionary<string, bool>();


        // list of working mode of scheduler
        public Dictionary<string, byte> SchedulerTypeList = new Dictionary<string, byte>();

        // list of hourly intervals for scheduler
        public Dictionary<string, uint> HourlyIntervalList = new Dictionary<string, uint>();

        // list of week days for scheduler
        public Dictionary<string, byte> DayOfWeekList = new Dictionary<string, byte>();

        // list of days in month for scheduler
        public Dictionary<string, uint> DayOfMonthList = new Dictionary<string, uint>();

        // list of hours of the day for scheduler
        public Dictionary<string, uint> HoursList = new Dictionary<string, uint>();

        // List of Area Code for Roaming function
        public Dictionary<string, string> AeraCodeList = new Dictionary<string, string>();

        /// <summary>
        /// Builds the CollectionView behind each settings drop-down. Most views wrap a dictionary,
        /// so their items are KeyValuePair entries whose key is the text shown and whose value is
        /// what gets stored. The method can be called again: the four dictionaries kept as fields
        /// are cleared first, and every other source is created fresh as a local.
        /// </summary>
        public void ComboBoxInit()
        {
            // clear all available lists
            FUnitsList.Clear();
            // Dictionary.Add throws ArgumentException on a duplicate key, so without these Clear
            // calls a second ComboBoxInit call would fail at the first Add into these field
            // dictionaries.
            FTimeBaselist.Clear();
            LUnitsList.Clear();
            TUnitsList.Clear();

            // One separator dictionary backs all three separator views, and the stored value is
            // the character itself, e.g. choosing "Tab" yields '\t'.
            Dictionary<string, char> SeparatorsList = new Dictionary<string, char>();
            SeparatorsList.Add("Semicolon [ ; ]", ';');
            SeparatorsList.Add("Comma [ , ]", ',');
            SeparatorsList.Add("Tab", '\t');

            GraphSeparators = new CollectionView(SeparatorsList);
            LogsSeparators = new CollectionView(SeparatorsList);
            EventsSeparators = new CollectionView(SeparatorsList);

            // These sources are plain string lists, so their views expose bare strings rather than
            // key/value pairs; logs and events share one list while the graph view has its own
            // list with the same two entries.
            IList<string> DataFiletypes = new List<string> { "csv", "txt" };
            IList<string> GraphFileTypes = new List<string> { "csv", "txt" };

            LogsFiletypes = new CollectionView(DataFiletypes);
            EventsFiletypes = new CollectionView(DataFiletypes);
            GraphFiletypes = new CollectionView(GraphFileTypes);

            Dictionary<string, ConnType> ConnectionModesList = new Dictionary<string, ConnType>();
            ConnectionModesList.Add("IrCom", ConnType.IrCom);
            ConnectionModesList.Add("Rs485", ConnType.Rs485);
            ConnectionModesList.Add("Bluetooth", ConnType.Bluetooth);
            ConnectionModesList.Add("Modbus", ConnType.Modbus);
            CommModes = new CollectionView(ConnectionModesList);

            // The key is the label and the value the numeric rate; the default of 76800 written by
            // SetDefaultIniValues is one of these entries.
            Dictionary<string, int> bdrates = new Dictionary<string, int>();
            bdrates.Add("2400", 2400);
            bdrates.Add("4800", 4800);
            bdrates.Add("9600", 9600);
            bdrates.Add("19200", 19200);
            bdrates.Add("38400", 38400);
            bdrates.Add("57600", 57600);
            bdrates.Add("76800", 76800);
            bdrates.Add("115200", 115200);

            BaudRates = new CollectionView(bdrates);

            // Scan durations are stored in seconds, so "1m" maps to 60; the default duration of 5
            // written to the ini file matches the "5s" entry.
            Dictionary<string, int> scantimes = new Dictionary<string, int>();
            scantimes.Add("1s", 1);
            scantimes.Add("2s", 2);
            scantimes.Add("3s", 3);
            scantimes.Add("4s", 4);
            scantimes.Add("5s", 5);
            scantimes.Add("10s", 10);
            scantimes.Add("20s", 20);
            scantimes.Add("30s", 30);
            scantimes.Add("40s", 40);
            scantimes.Add("50s", 50);
            scantimes.Add("1m", 60);

            BluetoothScanDurations = new CollectionView(scantimes);

            // Scan periods are also in seconds, e.g. "10m" maps to 600.
            Dictionary<string, int> scanperiods = new Dictionary<string, int>();
            scanperiods.Add("1m", 60);
            scanperiods.Add("2m", 120);
            scanperiods.Add("3m", 180);
            scanperiods.Add("4m", 240);
            scanperiods.Add("5m", 300);
            scanperiods.Add("10m", 600);
            BluetoothScanPeriods = new CollectionView(scanperiods);

            // Connection times are in minutes, unlike the scan lists: "1h" maps to 60 and "Off" to
            // 0. The ini default of 15 matches "15m".
            Dictionary<string, int> conntime = new Dictionary<string, int>();
            conntime.Add("Off", 0);
            conntime.Add("1m", 1);
            conntime.Add("5m", 5);
            conntime.Add("10m", 10);
            conntime.Add("15m", 15);
            conntime.Add("20m", 20);
            conntime.Add("30m", 30);
            conntime.Add("40m", 40);
            conntime.Add("50m", 50);
            conntime.Add("1h", 60);

            BluetoothConnectionTimes = new CollectionView(conntime);

            // Temperature units map to a bool, false for Celsius and true for Fahrenheit, which
            // matches the false stored in _TempUnit by default.
            TUnitsList.Add("Celsius [C]", false);
            TUnitsList.Add("Fahrenheit [F]", true);
            TempUnitList = new CollectionView(TUnitsList);

            // RestoreMode.NewRelease, the value SetDefaultIniValues stores, is not among the
            // choices offered here.
            Dictionary<string, RestoreMode> rstrmode = new Dictionary<string, RestoreMode>();
            rstrmode.Add("None", RestoreMode.None);
            rstrmode.Add("App Configurations", RestoreMode.AppCfg);
            rstrmode.Add("All Data", RestoreMode.AllData);
            RestoreModes = new CollectionView(rstrmode);

            // Volume unit codes start at 2, and the default _LogsUnit of 2 selects "Cubic Meter
            // [m3]". The log list adds two acre-based units, codes 8 and 9, that the flow list
            // below does not offer.
            LUnitsList.Add("Cubic Meter [m3]", 2);
            LUnitsList.Add("Liter [L]", 3);
            LUnitsList.Add("Mega Liter [ML]", 4);
            LUnitsList.Add("Cubic Foot [ft3]", 5);
            LUnitsList.Add("US liquid gallon [gal]", 6);
            LUnitsList.Add("US Oil Barrel [BBL]", 7);
            LUnitsList.Add("Acre foot [a-ft]", 8);
            LUnitsList.Add("Acre inch [a-in]", 9);

            LogsUnitsList = new CollectionView(LUnitsList);

            // Flow units reuse codes 2 to 7 from the log unit list, so the same code means the
            // same unit in both lists.
            FUnitsList.Add("Cubic Meter [m3]", 2);
            FUnitsList.Add("Liter [L]", 3);
            FUnitsList.Add("Mega Liter [ML]", 4);
            FUnitsList.Add("Cubic Foot [ft3]", 5);
            FUnitsList.Add("US liquid gallon [gal]", 6);
            FUnitsList.Add("US Oil Barrel [BBL]", 7);


            LogsFlowUnitList = new CollectionView(FUnitsList);

            // Timebase codes run from 1 to 4. The default _LogsFlowTimebase of 3 selects "Hour
            // [h]", which together with flow unit 2 gives a default of cubic meters per hour.
            FTimeBaselist.Add("Second [s]", 1);
            FTimeBaselist.Add("Minute [m]", 2);
            FTimeBaselist.Add("Hour [h]", 3);
            FTimeBaselist.Add("Day [d]", 4);

            LogsFlowTimebaseList = new CollectionView(FTimeBaselist);

            // Ping intervals are in milliseconds and ordered from slowest to fastest. The "1 s"
            // entry uses the UT_ml constant instead of a literal, and the ini default of 100
            // matches "100 ms".
            Dictionary<string, double> PingIntervalList = new Dictionary<string, double>();
            PingIntervalList.Add("  2 s", 2000);
            PingIntervalList.Add("1.5 s", 1500);
            PingIntervalList.Add("  1 s", UT_ml);
            PingIntervalList.Add("500 ms", 500);
            PingIntervalList.Add("400 ms", 400);
            PingIntervalList.Add("300 ms", 300);
            PingIntervalList.Add("200 ms", 200);
            PingIntervalList.Add("100 ms", 100);
            CommPingIntervals = new CollectionView(PingIntervalList);


            // Working intervals are in milliseconds, from 5000 down to 500, and one dictionary
            // backs both the general and the Bluetooth working-interval views.
            Dictionary<string, double> ConnectIntervalList = new Dictionary<string, double>();
            ConnectIntervalList.Add("  5 s", 5000);
            ConnectIntervalList.Add("4.5 s", 4500);
            ConnectIntervalList.Add("  4 s", 4000);
            ConnectIntervalList.Add("3.5 s", 3500);
            ConnectIntervalList.Add("  3 s", 3000);
            ConnectIntervalList.Add("2.5 s", 2500);
            ConnectIntervalList.Add("  2 s", 2000);
            ConnectIntervalList.Add("1.5 s", 1500);
            ConnectIntervalList.Add("  1 s", UT_ml);
            ConnectIntervalList.Add("0.5 s", 500);
            CommWorkingIntervals = new CollectionView(ConnectIntervalList);
            BTcommWorkingIntervals = new CollectionView(ConnectIntervalList);

            // Each device label maps to a RunningKeys value. The ini default
            // _LastDeviceConnectedType, RunningKeys.IR, is the value of the first entry.
            Dictionary<string, RunningKeys> SupportedDevices = new Dictionary<string, RunningKeys>();
            SupportedDevices.Add("MC406", RunningKeys.IR);
            SupportedDevices.Add("MUT7000/M10", RunningKeys.Fusion);
            SupportedDevices.Add("MC608", RunningKeys.MC608);

            Devices = new CollectionView(SupportedDevices);

            // Boot modes offer only the two BootModeType values, Runtime and BootLoader.
            Dictionary<string, BootModeType> BootMode = new Dictionary<string, BootModeType>();
            BootMode.Add("Runtime", BootModeType.Runtime);
            BootMode.Add("Bootloader", BootModeType.BootLoader);

            BootModes = new CollectionView(BootMode);

            Dictionary<string, DataSyncMode> synchMode = new Dictionary<string, DataSyncMode>();
            synchMode.Add("Manual", DataSyncMode.Manual);
            synchMode.Add("Auto", DataSyncMode.Auto);

            DataSyncModes = new CollectionView(synchMode);

            // Delays are in milliseconds, with 0 labelled "Sincrono". The default of 1000 stored
            // for both frame-delay settings matches "1 s", and both pause views share this
            // dictionary.
            Dictionary<string, int> ModbusFrameDelayList = new Dictionary<string, int>();
            ModbusFrameDelayList.Add("Sincrono", 0);
            ModbusFrameDelayList.Add("0.1 s", 100);
            ModbusFrameDelayList.Add("0.5 s", 500);
            ModbusFrameDelayList.Add("1 s", 1000);
            ModbusFrameDelayList.Add("2 s", 2000);

            ModbusFramePauses = new CollectionView(ModbusFrameDelayList);
            ModbusFramePausesWr = new CollectionView(ModbusFrameDelayList);
        }


        /// <summary>
        /// Exposes four read-only string properties. The class holds no state, and each getter
        /// returns the same literal on every call.
        /// </summary>
        public class Passwords
        {
            public string Advanced
            {
                get { return "<advanced-password>"; }
            }
            public string Factory
            {
                get { return "<factory-password>"; }
            }
            public string Debug
            {
                get { return "<debug-password>"; }
            }
            public string Bored
            {
                get { return "<bored-password>"; }
            }
            public Passwords()
            {

            }

        }

        public partial class BackupFile
        {
            /// <summary>
            /// Both members are plain string auto-properties, so the DateTime property below holds
            /// text, not a System.DateTime value.
            /// </summary>
            public string FileID
            {
                get;
                set;
            }

            public string DateTime
            {
                get;
                set;
            }

        }

        /// <summary>
        ///  Check for default folders
        /// </summary>

        private Boolean CheckAndCreateSettingsFolder()
        {
            // The path is built by plain concatenation, so any separators around "settings" must
            // come from DataSolutionPath. SettingsFolder is assigned before the try, so it holds
            // the path even when creation fails.
            string _appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            SettingsFolder = _appDataFolder + DataSolutionPath + "settings";
            try
            {
                // Returns true both when the folder exists and when it is created. Only an
                // exception, shown in a message box, gives false, and DataSolutionInit then skips
                // ImportInstallationSettings.
                if (Directory.Exists(SettingsFolder))
                {
                    return true;
                }
                else
                {
                    Directory.CreateDirectory(SettingsFolder);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type and stack trace, not just the message.
                MessageBox.Show("Can't create create Settings Folder: " + ex.ToString());
                return false;
            }

        }

        private Boolean CheckAndCreateDataFolder()
        {
            string _appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // DataFolder is set first and the folder created if missing. DataSolutionInit later
            // appends NetworkDataBaseName to this path, so the database check depends on this
            // assignment.
            DataFolder = _appDataFolder + DataSolutionPath + "data";
            try
            {
                if (Directory.Exists(DataFolder))
                {
                    return true;
                }
                else
                {
                    Directory.CreateDirectory(DataFolder);
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Can't create create Data Folder: " + ex.ToString());
                return false;
            }

        }

        private Boolean CheckAndCreateTempFolder()
        {
            try
            {
                // Reads the TempFolder property, which recomputes the path each time it is
                // accessed.
                if (Directory.Exists(TempFolder))
                {
                    return false;
                }
                else
                {
                    Directory.CreateDirectory(TempFolder);
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Can't create create Temp Folder: " + ex.ToString());
                return false;
            }

        }

        public string TempFolder
        {
            get
            {
                // Computed on every get from the local application data folder and
                // DataSolutionPath; no field stores the result.
                string _appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return _appDataFolder + DataSolutionPath + "Temp";
            }
        }





        /// <summary>
        /// Returns the full path of the folder, whether it already existed or was just created, or
        /// null after showing the error when creation throws. For example, "logs" yields the local
        /// application data path, then DataSolutionPath, then "logs".
        /// </summary>
        private String CheckAndCreateDefaultFolder(string FolderName)
        {
            string _appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string _defFolder = _appDataFolder + DataSolutionPath + FolderName;
            try
            {
                if (Directory.Exists(_defFolder))
                {
                    return _defFolder;

                }
                else
                {
                    Directory.CreateDirectory(_defFolder);
                    return _defFolder;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Can't create create " + FolderName + " Folder: " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns false when the ini file already exists or when an error occurs, and true after
        /// creating an empty ini file. When the master folder is missing, it creates only the
        /// folder and returns true without creating the file.
        /// </summary>
        private Boolean CheckAndCreateSetupFile()
        {
            string _appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string FileNeeded;
            FileNeeded = _appDataFolder + DataSolutionPath + IniFileName;

            try
            {
                // check if master folder is there and create if not found
                if (Directory.Exists(_appDataFolder + DataSolutionPath))
                {
                    // Check and create ini File in working folder
                    if (File.Exists(FileNeeded))
                    {
                        // ini file found
                        return false;
                    }
                    else
                    {
                        // File.Create makes a zero-length file. The stream is closed at once, and
                        // the using block disposes it as well.
                        using (FileStream fs = File.Create(FileNeeded))
                        {
                            // ini file not found -> create an empty one
                            fs.Close();
                        }
                    }


                }
                else
                {
                    Directory.CreateDirectory(_appDataFolder + DataSolutionPath);

                    return true;
                }

            }
            catch (Exception Ex)
            {
                MessageBox.Show("Can't create " + IniFileName + ":" + "\r\n" + Ex.ToString(), "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes a complete default ConfigFile as XML to the ini path; StreamWriter replaces any
        /// existing content. The folder defaults use the same folder names that DataSolutionInit
        /// creates, so the saved paths point to real folders.
        /// </summary>
        private void SetDefaultIniValues()
        {
            string _appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string FileNeeded;
            FileNeeded = _appDataFolder + DataSolutionPath + IniFileName;
            // setting default configureation file if not present (probably fresh install)
            XmlSerializer writer = new XmlSerializer(typeof(ConfigFile));
            try
            {

                // The serializer is created before the try, so only failures while opening or
                // writing the file reach the message box below.
                TextWriter file = new StreamWriter(FileNeeded);
                ConfigFile _iniFile = new ConfigFile();
                _iniFile._TempUnit = false;
                _iniFile._CommExcEnable = false;
                _iniFile._AdvancedMode = false;
                _iniFile._FactoryMode = false;
                _iniFile._ViewEvents = false;
                // Stores the current culture name, e.g. "en-US", as the starting language.
                _iniFile._UserLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;
                _iniFile._UserCommPort = String.Empty;
                _iniFile._BackupFolder = _appDataFolder + DataSolutionPath + "backup";
                _iniFile._ConfFolder = _appDataFolder + DataSolutionPath + "conf";
                _iniFile._LogsFolder = _appDataFolder + DataSolutionPath + "logs";
                _iniFile._EventsFolder = _appDataFolder + DataSolutionPath + "events";
                _iniFile._GraphFolder = _appDataFolder + DataSolutionPath + "graph";
                _iniFile._FirmwareFolder = _appDataFolder + DataSolutionPath + "fw";
                _iniFile._DownloadFolder = _appDataFolder + DataSolutionPath + "download";
                _iniFile._LogsFileType = "csv";
                _iniFile._EventsFileType = "csv";
                _iniFile._GraphFileType = "csv";
                _iniFile._LogsSeparator = ';';
                _iniFile._EventsSeparator = ';';
                _iniFile._GraphSeparator = ';';
                // Each numeric default matches an entry in the lists built by ComboBoxInit: 100 is
                // the "100 ms" ping entry, 76800 is a listed baud rate and 5 is the "5s" scan
                // duration.
                _iniFile._ConnectionPingInterval = 100;
                _iniFile._ConnectionWorkingInterval = CommonResources.UT_ml;
                _iniFile._LogsUnit = 2;
                _iniFile._LogsFlowUnit = 2;
                _iniFile._LogsFlowTimebase = 3;
                _iniFile._ConnectionType = ConnType.IrCom;
                _iniFile._BaudRate = 76800;
                _iniFile._MbAddress = 1;
                _iniFile._UserMbFramesDelay = 1000;
                _iniFile._UserMbFramesDelayWr = 1000;
                _iniFile._BTScanDuration = 5;
                _iniFile._BTConnectionTime = 15;
                _iniFile._LastDeviceConnectedType = RunningKeys.IR;
                _iniFile._AppRestoreMode = RestoreMode.NewRelease;
                _iniFile._ZeroStabilitySNumber = 30;
                _iniFile._ZeroStabilityDevMax = 5;
                _iniFile._OffsetMax = 1000;
                _iniFile._LogsToExportUser = 32;
                _iniFile._AutoSyncMode = DataSyncMode.Manual;
                // Application settings are saved before the XML is written, so these two settings
                // are kept even if serialization below fails.
                Properties.Settings.Default.ShowReleaseNotes = true;
                Properties.Settings.Default.DebugMode = false;
                Properties.Settings.Default.Save();

                writer.Serialize(file, _iniFile);
                file.Close();
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Can't write " + IniFileName + ":" + "\r\n" + Ex.ToString(), "System Error", MessageBoxButton.OK, MessageBoxImage.Error);

                return;

            }
        }

        /// <summary>
        /// Runs startup in a fixed order: folders, data and settings imports, the network and log
        /// databases, Bluetooth pairings, UI state reset, restore-mode reset, hardware key, port
        /// monitor and beta banner. _restoreMode is passed to both import methods, while the
        /// persisted AppRestoreMode is cleared afterwards.
        /// </summary>
        public void DataSolutionInit(RestoreMode _restoreMode)
        {

            // Check "backup" folder
            CheckAndCreateDefaultFolder("backup");
            // Check "conf" folder
            CheckAndCreateDefaultFolder("conf");
            // Check "events" folder
            CheckAndCreateDefaultFolder("events");
            // Check "logs" folder
            CheckAndCreateDefaultFolder("logs");
            // Check "graph" folder
            CheckAndCreateDefaultFolder("graph");
            // Check "fw" folder
            CheckAndCreateDefaultFolder("fw");
            // Check "download" folder
            CheckAndCreateDefaultFolder("download");
            // Check "verificator" folder
            if (Properties.Settings.Default.EnableVerificator)
            {
                // This is the only folder check whose returned path is used; it receives null if
                // the folder could not be created.
                FieldVerificator.SharedControls.Instance.DatabaseFolder = CheckAndCreateDefaultFolder("verificator");
            }

            // Check "data" folder
            if (CheckAndCreateDataFolder())
            {
                // Each import runs only when its folder check returns true, and that check is also
                // what assigns DataFolder or SettingsFolder.
                ImportNetworksDatabase(_restoreMode);
            }

            // Check "settings" folder
            if (CheckAndCreateSettingsFolder())
            {
                ImportInstallationSettings(_restoreMode);
            }

            // Check "tmp" folder    
            CheckAndCreateTempFolder();

            // Database initialization
            if (!File.Exists(DataFolder + NetworkDataBaseName))
            {
                // A missing network database file is initialized here. Otherwise its rows replace
                // the in-memory ListaNetworks, the filter is reapplied and NetworksNumber is taken
                // from the count.
                SqLiteDataAccess.Instance.InitializeNetworkDatabase();

            }
            else
            {
                // Clearing first keeps a repeated call from appending the same networks twice.
                ListaNetworks.Clear();
                List<NetworksDataInfo> networksdata;
                networksdata = SqLiteDataAccess.Instance.GetNetworkList();
                ListaNetworks.AddRange(networksdata);
                ListaNetworksFilterExec();
                NetworksNumber = ListaNetworks.Count;
            }

            // Database initialization
            SqLiteDataAccess.Instance.InitializeDatabase();
            // InitializeDatabase runs on every start before the device list is read. That list is
            // copied into both the full and the filtered table only when it has at least one
            // entry.
            DataLogsDevicesList = SqLiteDataAccess.Instance.GetLogsDevicesList();

            if (DataLogsDevicesList.Count != 0)
            {

                DataLogsDevicesTable.AddRange(DataLogsDevicesList);

                DataLogsDevicesTableFiltered.AddRange(DataLogsDevicesList);
            }

            // retrieve paired Bluetooth devices from config file
            LoadBtPairedDevices();

            // Set application mode to normal
            AppMode = true;

            // Application mode infos
            AppModeInfo = "";

            // Set graph status to default
            GraphInizialized = false;

            // reset some values
            BootloadEnable = false;
            UserControlGSM_Visibility = Visibility.Collapsed;
            TestStatus = GetTestMode420mAStatus.test_mode.test_mode_disabled;
            ClonaConverter = false;

            // reset Bluetooth signal value
            InternetAvaiable = false;
            InternetIconVisibility = Visibility.Collapsed;
            BluetoothDeviceVisibility = Visibility.Collapsed;

            // reset Power Mode
            PowerMode = PowerModes.Unknown;

            DatalogVisibility = Visibility.Visible;
            DatalogVisibilityMB = Visibility.Hidden;

            BTConnectionTimeSpanVisibility = Visibility.Hidden;

            StopDownloadLog = false;

            // Sync sizes are reset on every call, to 16 rows for RowToSync and 8 for BTRowToSync.
            RowToSync = 16;
            BTRowToSync = 8;
            ChangeDEviceEnabled = Visibility.Collapsed;

            // Reset GSM parameters
            GSM_Enabled = false;
            GSM_NewEventsBadge = null;
            GSM_Online = false;
            GSM_EventLogEnabled = false;
            GSM_EventLogVisibility = Visibility.Collapsed;

            // String for CPU ID
            // -----------------

            if (AppRestoreMode != RestoreMode.None)
            {
                // After the imports above, a restore mode other than None is set back to None and
                // written through SaveIniFile, so the saved file no longer requests a restore.
                // When the mode is already None, nothing is written.
                AppRestoreMode = RestoreMode.None;
                SaveIniFile();
            }

            // The result of RunQuery for "Processor" and "ProcessorId" becomes HwKey. The setter
            // raises a change notification only if the value differs.
            HwKey = RunQuery("Processor", "ProcessorId");

            PortMonitor.Init();

            // Releasing message on title
            // ------------------

            if (IsBetaVersion)
            {
                // The beta banner is Visible for beta builds and Hidden otherwise; Hidden still
                // reserves layout space, unlike Collapsed.
                BetaVisibility = Visibility.Visible;
            }
            else
            {
                BetaVisibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Decrypts the licence register to a file, loads it, and selects a running temporary
        /// licence. Every entry that expires after now overwrites the previous choice, so when
        /// several are valid, the last one in register order wins. With no register file, only
        /// TempViewMode and its visibility are reset.
        /// </summary>
        public void CheckLicence()
        {
            string _licenceRegFile = SettingsFolder + LicenceRegistryFile;
            
            if (File.Exists(_licenceRegFile))
            {
                // Decripta file registro licenze
                string _decrypedFile = CyvaLio.Utility.FileCrypt.Instance.DecryptFile(_licenceRegFile);

                // LoadLicenceRegister returns null on a read or parse error. The fallback to an
                // empty list then leaves RunningLicence null and TempViewMode false instead of
                // failing in the loop.
                List<TempLicenza> _tmpRegBase = LoadLicenceRegister(_decrypedFile) ?? new List<TempLicenza>();
                TempViewMode = false;
                TempViewModeVisibility = Visibility.Collapsed;
                // RunningLicence is cleared before the scan, so a register holding only expired
                // entries also removes any licence chosen earlier.
                RunningLicence = null;
                foreach (TempLicenza _tmpLic in _tmpRegBase)
                {
                    // CompareTo greater than zero means the expiry is strictly later than
                    // DateTime.Now, so an entry expiring exactly now counts as expired.
                    if (_tmpLic.ScadenzaLicenza.CompareTo(DateTime.Now) > 0)
                    {
                        RunningLicence = _tmpLic;
                        TempViewMode = true;
                        TempViewModeVisibility = Visibility.Visible;
                        // ModoLicenza 1 shows the RW element and hides the R one; any other value
                        // does the reverse.
                        if (_tmpLic.ModoLicenza == 1)
                        {
                            TempViewRVisibility = Visibility.Hidden;
                            TempViewRWVisibility = Visibility.Visible;
                        }
                        else
                        {
                            TempViewRVisibility = Visibility.Visible;
                            TempViewRWVisibility = Visibility.Hidden;
                        }
                        RunningTempLicenceKey = _tmpLic.ChiaveLicenza;
                        // The expiry text puts the day first and uses a 24-hour clock.
                        RunningTempLicenceExpiringStr = _tmpLic.ScadenzaLicenza.ToString("dd/MM/yyyy HH:mm");

                        
                    }
                }
                // The path returned by DecryptFile points to a plaintext copy, which is deleted
                // once it has been read.
                if (File.Exists(_decrypedFile)) File.Delete(_decrypedFile);
            }
            else
            {
                TempViewMode = false;
                TempViewModeVisibility = Visibility.Collapsed;
            }
            
        }

        /// <summary>
        /// Adds a temporary licence to the encrypted register unless its key is already present,
        /// and returns true only when it was added. The expiry is computed from DurataLicenza at
        /// the moment of registration, and if no register exists, a new one is created holding just
        /// this licence.
        /// </summary>
        public bool UpdateLicenceRegister(TempLicenza _newLicenza)
        {
            Boolean _isNewKey = true;
            string _licenceRegFile = SettingsFolder + LicenceRegistryFile;
            List<TempLicenza> _regTemporanei = new List<TempLicenza>();
            if (File.Exists(_licenceRegFile))
            {
                string _decrypedFile = CyvaLio.Utility.FileCrypt.Instance.DecryptFile(_licenceRegFile);
                _regTemporanei = LoadLicenceRegister(_decrypedFile);
                foreach (TempLicenza _lic in _regTemporanei)
                {
                    // Contains is a substring test, so an existing key that includes the new key
                    // counts as already registered, e.g. an existing "ABCD" blocks a new "BC".
                    if (_lic.ChiaveLicenza.Contains(_newLicenza.ChiaveLicenza))
                    {
                        _isNewKey = false;
                    }
                }
                if (_isNewKey)
                {
                    // The expiry is set only for a new key, so a duplicate never extends an
                    // existing licence.
                    _newLicenza.ScadenzaLicenza = SetDurataLicenza(_newLicenza);
                    _regTemporanei.Add(_newLicenza);
                }
                // The decrypted plaintext is deleted whether or not the key was new.
                File.Delete(_decrypedFile);
            }
            else
            {
                _newLicenza.ScadenzaLicenza = SetDurataLicenza(_newLicenza);
                _regTemporanei.Add(_newLicenza); ;

            }
            // Only a new key causes a write: the list is serialized to a .tmp file, encrypted into
            // the register path, and then the .tmp plaintext is deleted. A duplicate leaves the
            // register file untouched.
            if (_isNewKey)
            {
                // serialize and crypt
                // write temp file
                WriteLicenceRegister(SettingsFolder + LicenceRegistryFile + ".tmp", _regTemporanei);
                // crypt file
                CyvaLio.Utility.FileCrypt.Instance.EncryptFile(SettingsFolder + LicenceRegistryFile + ".tmp", SettingsFolder + LicenceRegistryFile);
                File.Delete(SettingsFolder + LicenceRegistryFile + ".tmp");
            }
            return _isNewKey;

        }

        /// <summary>
        /// Reads DurataLicenza by its size: below 10 it counts hours, below 100 its tens count
        /// days, and otherwise its hundreds count months. For example, 5 gives now plus 5 hours, 30
        /// gives now plus 3 days and 300 gives now plus 3 months.
        /// </summary>
        private DateTime SetDurataLicenza(TempLicenza _newLicenza)
        {
            if (_newLicenza.DurataLicenza < 10)
                return DateTime.Now.AddHours((double)_newLicenza.DurataLicenza);

            if (_newLicenza.DurataLicenza < 100)
                return DateTime.Now.AddDays((double)(_newLicenza.DurataLicenza / 10));

            return DateTime.Now.AddMonths((int)(_newLicenza.DurataLicenza / 100));


        }

        /// <summary>
        /// Returns the deserialized list, or null after showing the message if the file cannot be
        /// opened or does not contain XML for a List&lt;TempLicenza&gt;.
        /// </summary>
        private List<TempLicenza> LoadLicenceRegister(string _regFileName)
        {
            List<TempLicenza> _newRegBase = new List<TempLicenza>();

            XmlSerializer reader = new XmlSerializer(typeof(List<TempLicenza>));
            try
            {
                TextReader file = new StreamReader(_regFileName);
                // The inner try closes the reader when deserialization fails, before returning
                // null.
                try
                {
                    _newRegBase = (List<TempLicenza>)reader.Deserialize(file);
                    file.Close();

                }
                catch (Exception ex)
                {
                    file.Close();
                    MessageBox.Show(ex.Message);
                    return null;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
            return _newRegBase;
        }

        /// <summary>
        /// Serializes the list to the given path, replacing its content. Errors are only shown in a
        /// message box and are not rethrown to the caller.
        /// </summary>
        private void WriteLicenceRegister(string _regFileName, List<TempLicenza> _regLicenze)
        {
            XmlSerializer reader = new XmlSerializer(typeof(List<TempLicenza>));
            try
            {
                TextWriter file = new StreamWriter(_regFileName);
                reader.Serialize(file, _regLicenze);
                file.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        /// <summary>
        /// This property and the counters below share one pattern: the setter stores the value and
        /// calls OnPropertyChanged with the property name only when the value changes, so repeated
        /// identical assignments do not refresh bindings.
        /// </summary>
        public string HwKey
        {
            get { return _hwKey; }
            set
            {
                if (value != _hwKey)
                {
                    _hwKey = value;
                    OnPropertyChanged("HwKey");
                }
            }
        }

        public uint RowToSync
        {
            get { return _rowToSync; }
            set
            {
                if (value != _rowToSync)
                {
                    _rowToSync = value;
                    OnPropertyChanged("RowToSync");
                }
            }
        }


        public uint BlockToSync
        {
            get { return _blockToSync; }
            set
            {
                if (value != _blockToSync)
                {
                    _blockToSync = value;
                    OnPropertyChanged("BlockToSync");
                }
            }
        }

        public uint FirstLine
        {
            get { return _firstLine; }
            set
            {
                if (value != _firstLine)
                {
                    _firstLine = value;
                    OnPropertyChanged("FirstLine");
                }
            }
        }



        public uint MissedFirstLine
        {
            get { return _missedFirstLine; }
            set
            {
                if (value != _missedFirstLine)
                {
                    _missedFirstLine = value;
                    OnPropertyChanged("MissedFirstLine");
                }
            }
        }

        /// <summary>
        /// Appends to _newLines the rows of DataBaseNew whose timestamp matches no row in
        /// DataBaseOld; e.g. old timestamps {t1, t2} and new {t2, t3} leave only the t3 row. Every
        /// old row is compared with every new row, so the work grows with the product of the two
        /// counts. The list is appended to, not cleared, and the method returns true in every case.
        /// </summary>
        public async Task<Boolean> GetNewRowsMC608(List<MBDataLogLine> DataBaseOld, List<MBDataLogLine> DataBaseNew, List<MBDataLogLine> _newLines, Boolean _async)
        {

            List<MBDataLogLine> SameData = new List<MBDataLogLine>();

            // progressBar filling and text updating
            MigrationToolBarValue = 0;
            // The progress maximum is the count of old rows, because the bar advances once per old
            // row checked.
            MigrationToolBarMax = DataBaseOld.Count;
            MigrationToolMessageTxt = "Checking rows: " + MigrationToolBarValue.ToString() + "/" + MigrationToolBarMax.ToString();
            for (int i = 0; i < DataBaseOld.Count; i++)
            {
                MBDataLogLine _row = DataBaseOld[i];
                foreach (MBDataLogLine mc608plusRow in DataBaseNew)
                {
                    // CompareTo equal to zero means the two timestamps are exactly equal; any
                    // difference makes the row count as new.
                    if (mc608plusRow.Timestamp.CompareTo(_row.Timestamp) == 0)
                    {
                        SameData.Add(mc608plusRow);
                    }
                }
                // When _async is true, Task.Delay(1) yields after each old row so the progress
                // value and message can be redrawn. When it is false, the loop runs without
                // awaiting anything.
                if (_async) await Task.Delay(1);
                MigrationToolBarValue += 1;
                MigrationToolMessageTxt = "Checking rows: " + MigrationToolBarValue.ToString() + "/" + MigrationToolBarMax.ToString();
            }
            // All new rows are copied first and the matched ones removed afterwards. List.Remove
            // deletes the first equal element, once for each entry in SameData.
            _newLines.AddRange(DataBaseNew);

            if (SameData.Count != 0)
            {
                foreach (MBDataLogLine _rem in SameData)
                {
                    _newLines.Remove(_rem);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Uses the same timestamp-matching algorithm for DataLogLine rows, appending the unmatched
        /// rows of DataBaseNew to _newData and advancing the same progress fields.
        /// </summary>
        public async Task<Boolean> GetNewRows(List<DataLogLine> DataBaseOld, List<DataLogLine> DataBaseNew, List<DataLogLine> _newData, Boolean _async)
        {

            List<DataLogLine> SameData = new List<DataLogLine>();

            // progressBar filling and text updating
            MigrationToolBarValue = 0;
            MigrationToolBarMax = DataBaseOld.Count;
            MigrationToolMessageTxt = "Checking rows: " + MigrationToolBarValue.ToString() + "/" + MigrationToolBarMax.ToString();

            for (int i = 0; i < DataBaseOld.Count; i++)
            {
                DataLogLine _row = DataBaseOld[i];
                foreach (DataLogLine mc406Point in DataBaseNew)
                {
                    if (mc406Point.Timestamp.CompareTo(_row.Timestamp) == 0)
                    {
                        SameData.Add(mc406Point);
                    }
                }
                // Yields once per old row only in async mode, the same as the other variant.
                if (_async) await Task.Delay(1);

                MigrationToolBarValue += 1;
                MigrationToolMessageTxt = "Checking rows: " + MigrationToolBarValue.ToString() + "/" + MigrationToolBarMax.ToString();
            }
            _newData.AddRange(DataBaseNew);

            if (SameData.Count != 0)
            {

                foreach (DataLogLine _rem in SameData)
                {
                    _newData.Remove(_rem);
                }
            }

            return true;
        }

        /// <summary>
        /// A Comparison for List.Sort; negating the result orders rows by descending timestamp,
        /// newest first.
        /// </summary>
        public int CompareRowTimestamp(DataLogLine Line1, DataLogLine Line2)
        {
            return (-Line1.Timestamp.CompareTo(Line2.Timestamp));
        }
        /// <summary>
        /// Orders rows by ascending RowNumber.
        /// </summary>
        public int CompareRowRowNumber(DataLogLine Line1, DataLogLine Line2)
        {
            return (Line1.RowNumber).CompareTo(Line2.RowNumber);
        }

        /// <summary>
        /// Orders MBDataLogLine rows newest first by negating the timestamp comparison.
        /// </summary>
        public int CompareRowTimestamp608(MBDataLogLine Line1, MBDataLogLine Line2)
        {
            return (-Line1.Timestamp.CompareTo(Line2.Timestamp));
        }
        /// <summary>
        /// Orders MBDataLogLine rows by ascending RowNumber.
        /// </summary>
        public int CompareRowRowNumber608(MBDataLogLine Line1, MBDataLogLine Line2)
        {
            return (Line1.RowNumber).CompareTo(Line2.RowNumber);
        }
    }
}
