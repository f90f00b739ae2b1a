/*
 * Stores and restores the application's setup. The user's configuration is written as XML to a
 * versioned file under the local application data folder and read back into the bound properties,
 * and defaults are used when that file cannot be read. Depending on the restore mode, .xml
 * settings and .sqlite data files shipped in the installation folder are copied into the user
 * folders. A few values are mirrored into the application Settings store, and COM-port readiness
 * is pushed onto the shared connection manager singleton. The path and file-name properties at the
 * end supply the pieces that the save, load, import and delete steps concatenate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using CyvaLio.Properties;
using PelneTia;
using System.Windows.Controls;
using Ookii.Dialogs.Wpf;
using UniversalConnect;
using static UniversalConnect.Memory.Parameters;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Window = System.Windows.Window;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        #region User Folders and Files
        /// <summary>
        /// Like the other bindable properties here, the setter stores the value and raises the
        /// change notification only when it differs, so assigning the current value again causes no
        /// UI refresh.
        /// </summary>
        public DateTime StopGraphTime
        {
            get => _stopGraphTime;
            set
            {
                if (value != _stopGraphTime)
                {
                    _stopGraphTime = value;
                    OnPropertyChanged("StopGraphTime");
                }
            }
        }

        /// <summary>
        /// Update Visibility
        /// </summary>
        public bool UpdateFWEnable
        {
            get => _updateFWEnable;
            set
            {
                if (value != _updateFWEnable)
                {
                    _updateFWEnable = value;
                    OnPropertyChanged("UpdateFWEnable");
                }
            }
        }

        public bool UpdateCheckEnable
        {
            get => _updateCheckEnable;
            set
            {
                if (value != _updateCheckEnable)
                {
                    _updateCheckEnable = value;
                    OnPropertyChanged("UpdateCheckEnable");
                }
            }
        }

        /// <summary>
        /// Update panel visibility
        /// </summary>
        public System.Windows.Visibility UpdatePanelVisibility
        {
            get => _updatePanelVisibility;
            set
            {
                if (value != _updatePanelVisibility)
                {
                    _updatePanelVisibility = value;
                    OnPropertyChanged("UpdatePanelVisibility");
                }
            }
        }
        #endregion
        #region Main Window Functions
        /// <summary>
        /// Runs a WMI query over the Win32_ class named by TableName and returns the named property
        /// of the first object that yields one, as a string. For example, ("BaseBoard",
        /// "SerialNumber") queries "Select * from Win32_BaseBoard".
        /// </summary>
        private static string RunQuery(string TableName, string MethodName)
        {
            var s = "";

            // The table name is concatenated straight into the query text, so it must be a bare
            // class suffix with no "Win32_" prefix.
            var searcher = new ManagementObjectSearcher("Select * from Win32_" + TableName);
            // The return inside the loop ends the search at the first object whose property
            // converts. If reading the property throws, for instance on a null value, a message
            // box is shown and the next object is tried.
            foreach (var wmi_HD in searcher.Get())
                try
                {return wmi_HD[MethodName].ToString(); }
                catch (Exception e) { System.Windows.Forms.MessageBox.Show(e.Message);}

            // Reached only when the query yields no objects or every object threw, so callers get
            // an empty string rather than null.
            return s;
        }

        /// <summary>
        /// Import settings
        /// </summary>
        /// <param name="_restoreMode"></param>
        private void ImportInstallationSettings(RestoreMode _restoreMode)
        {
            // InstallationFolder already ends with a backslash, so plain concatenation gives the
            // "settings" subfolder beside the executable.
            string fromFilePath = InstallationFolder+"settings";

            // Any exception, such as a missing source folder or a locked target, stops the
            // remaining copies. The message is shown only when CommExcEnable is set; otherwise the
            // failure is silent.
            try
            {
                // Only top-level .xml files are taken; subfolders are not searched.
                foreach (var sourceFile in Directory.GetFiles(fromFilePath, "*.xml"))
                {
                    // Removes the source folder and its separator to leave the bare name. For
                    // example, "C:\App\settings\a.xml" with the folder "C:\App\settings" (length
                    // 15) becomes "a.xml" from index 16.
                    string fileName = sourceFile.Substring(fromFilePath.Length + 1);
                    // AllData overwrites every target unconditionally. Any other mode copies a
                    // file only when the target is missing or older than the source, so user files
                    // edited after installation are kept.
                    if (_restoreMode == RestoreMode.AllData)
                    {
                        File.Copy(sourceFile, Path.Combine(SettingsFolder, fileName), true);
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(SettingsFolder, fileName)))
                        {
                            if (Updated(sourceFile, Path.Combine(SettingsFolder, fileName)))
                            {
                                File.Copy(sourceFile, Path.Combine(SettingsFolder, fileName), true);
                            }
                        }
                        else
                        {
                            File.Copy(sourceFile, Path.Combine(SettingsFolder, fileName), true);
                        }
                    }
                }
            }
            catch (Exception ex) { if (CommExcEnable) { System.Windows.MessageBox.Show(ex.Message); } }
        }
        
        /// <summary>
        /// Applies the same copy rules as ImportInstallationSettings to the .sqlite files in the
        /// installation "data" folder, targeting DataFolder. Errors are shown only when
        /// CommExcEnable is set.
        /// </summary>
        private void ImportNetworksDatabase(RestoreMode _restoreMode)
        {
            string fromFilePath = InstallationFolder + "data";

            try
            {
                foreach (var sourceFile in Directory.GetFiles(fromFilePath, "*.sqlite"))
                {
                    // As in the settings import, the folder length plus one separator is cut off
                    // to get the file name that is joined to DataFolder.
                    string fileName = sourceFile.Substring(fromFilePath.Length + 1);
                    if (_restoreMode == RestoreMode.AllData)
                    {
                        File.Copy(sourceFile, Path.Combine(DataFolder, fileName), true);
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(DataFolder, fileName)))
                        {
                            if (Updated(sourceFile, Path.Combine(DataFolder, fileName)))
                            {
                                File.Copy(sourceFile, Path.Combine(DataFolder, fileName), true);
                            }
                        }
                        else
                        {
                            File.Copy(sourceFile, Path.Combine(DataFolder, fileName), true);
                        }
                    }
                }
            }
            catch (Exception ex) { if (CommExcEnable) { System.Windows.MessageBox.Show(ex.Message); } }
        }

        /// <summary>
        /// Returns true only when file1 was last written strictly later than file2. Equal times
        /// return false, so files with identical timestamps are not copied again.
        /// </summary>
        private bool Updated(string file1, string file2)
        {
            // For a path that does not exist, File.GetLastWriteTime returns a fixed early date
            // instead of throwing, which is why callers check existence before comparing.
            var file1_date = File.GetLastWriteTime(file1);

            var file2_date = File.GetLastWriteTime(file2);

            if (file1_date > file2_date)
            {
                return true;
            }

            if (file1_date < file2_date)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Writes the XML configuration, then stores the changed values in the Settings store, then
        /// refreshes the connection readiness state so the UI reflects any saved port or connection
        /// type.
        /// </summary>
        public void SaveCfgFilesCmd()
        {
            SaveIniFile();
            SaveSettings();
            UpdateDeviceReady();
        }

        /// <summary>
        /// Compares each of the five values with the Settings store and copies over only those that
        /// differ. Save runs only if at least one changed, so an unchanged configuration causes no
        /// write.
        /// </summary>
        private void SaveSettings()
        {
            bool saveSettings = false;
            if (Settings.Default.SaveBrokenRows != SaveBrokenRows)
            {

                Settings.Default.SaveBrokenRows = SaveBrokenRows;
                saveSettings = true;
            }

            if (Settings.Default.GSM_ReadTimeout != GSM_ReadTimeout)
            {
                Settings.Default.GSM_ReadTimeout = GSM_ReadTimeout;
                saveSettings = true;
            }

            if (Settings.Default.GSM_CommRetry != GSM_CommRetry)
            {
                Settings.Default.GSM_CommRetry = GSM_CommRetry;
                saveSettings = true;
            }

            if (Settings.Default.GSM_BoardWakeupDelay != GSM_BoardWakeupDelay)
            {
                Settings.Default.GSM_BoardWakeupDelay = GSM_BoardWakeupDelay;
                saveSettings = true;
            }

            if (Settings.Default.GSM_PingRetry != GSM_PingRetry)
            {
                Settings.Default.GSM_PingRetry = GSM_PingRetry;
                saveSettings = true;
            }

            if (saveSettings)
            {
                Settings.Default.Save();
            }
        }
        
        public void RestoreDefaultFoldersCmd()
        {
            // Every path is built as local application data root + DataSolutionPath + subfolder
            // name. DataSolutionPath starts and ends with a backslash, so the result is a valid
            // nested path.
            var p = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Only these seven folders are reset; SettingsFolder and DataFolder keep their current
            // values.
            BackupFolder = p + DataSolutionPath + "backup";
            ConfFolder = p + DataSolutionPath + "conf";
            LogsFolder = p + DataSolutionPath + "logs";
            EventsFolder = p + DataSolutionPath + "events";
            GraphFolder = p + DataSolutionPath + "graph";
            FirmwareFolder = p + DataSolutionPath + "fw";
            DownloadFolder = p + DataSolutionPath + "download";

            // The restored paths are persisted at once and the readiness state is refreshed, in
            // the same order as SaveCfgFilesCmd.
            SaveIniFile();
            UpdateDeviceReady();


        }

        #endregion

        #region "Communication"

        /// <summary>
        /// When CheckSerialPorts reports a usable port, the UI shows the port as ready, picks which
        /// connection fields to show for the current connection type, and sets the connection
        /// manager's message and link flag. Otherwise it disables the link and asks for a port.
        /// </summary>
        public void UpdateDeviceReady()
        {
            if (Connection.CheckSerialPorts())
            {
                ComPortReadyVisibility = System.Windows.Visibility.Visible;
                NoComPortVisibility = System.Windows.Visibility.Collapsed;
                StartConnectionEnabled = true;

                bool comErr = false;
                // Message is checked for null before Contains, which would otherwise throw. A
                // prior "COM Port error" message marks the port as failed for the branches below.
                if (Connection.Message != null && Connection.Message.Contains("COM Port error")) {comErr = true;}

                switch (ConnectionType)
                {
                    // Bluetooth shows only the paired-device field. In this case the link is
                    // enabled with or without a paired device; only the message differs.
                    case ConnType.Bluetooth:
                        PairedDeviceVisibility = System.Windows.Visibility.Visible;
                        BaudrateVisibility = System.Windows.Visibility.Collapsed;
                        AddressVisibility = System.Windows.Visibility.Collapsed;

                        // When a COM error was seen or the board was reset, the Bluetooth branch
                        // changes neither LinkEnabled nor Message, so the earlier error text stays
                        // visible.
                        if (comErr == false && Connection.COMBoardResetted == false)
                        {
                            if (PairedDevice != null)
                            {
                                Connection.LinkEnabled = true;
                                Connection.Message = "Ready To Link";
                            }
                            else
                            {
                                Connection.LinkEnabled = true;
                                Connection.Message = "No Device Paired";
                            }
                        }

                        break;
                    // In the RS485 branch and the ones after it, a COM error disables the link but
                    // leaves Message unchanged, so the error text stays on screen.
                    case ConnType.Rs485:
                        BaudrateVisibility = System.Windows.Visibility.Visible;
                        PairedDeviceVisibility = System.Windows.Visibility.Collapsed;
                        AddressVisibility = System.Windows.Visibility.Collapsed;
                        if (comErr == false)
                        {

                            Connection.Message = "Ready To Link";
                            Connection.LinkEnabled = true;

                        }
                        else
                        {
                            Connection.LinkEnabled = false;

                        }

                        break;
                    case ConnType.IrCom:
                        BaudrateVisibility = System.Windows.Visibility.Collapsed;
                        PairedDeviceVisibility = System.Windows.Visibility.Collapsed;
                        AddressVisibility = System.Windows.Visibility.Collapsed;
                        if (comErr == false)
                        {
                            
                            Connection.Message = "Ready To Link";
                            Connection.LinkEnabled = true;
                        }
                        else
                        {
                            Connection.LinkEnabled = false;
                        }

                        break;
                    // Modbus is the only type here that shows both the baud-rate and the address
                    // fields.
                    case ConnType.Modbus:
                        BaudrateVisibility = System.Windows.Visibility.Visible;
                        PairedDeviceVisibility = System.Windows.Visibility.Collapsed;
                        AddressVisibility = System.Windows.Visibility.Visible;

                        if (comErr == false)
                        {
                            Connection.Message = "Ready To Link";
                            Connection.LinkEnabled = true;
                        }
                        else
                        {
                            Connection.LinkEnabled = false;
                        }

                        break;
                    default:
                        BaudrateVisibility = System.Windows.Visibility.Collapsed;
                        PairedDeviceVisibility = System.Windows.Visibility.Collapsed;
                        AddressVisibility = System.Windows.Visibility.Collapsed;

                        if (comErr == false)
                        {
                            Connection.Message = "Ready To Link";
                            Connection.LinkEnabled = true;
                        }
                        else
                        {
                            Connection.LinkEnabled = false;
                        }
                        break;
                }

                // Maps the stored device key to its display name. Unknown keys leave
                // LastDeviceConnected as it was.
                switch (LastDeviceConnectedType)
                {
                    case RunningKeys.RunningMC406: LastDeviceConnected = "MC406"; break;
                    case RunningKeys.RunningMUT7000: LastDeviceConnected = "MUT7000/M10"; break;
                    case RunningKeys.RunningMC808: LastDeviceConnected = "MC808"; break;
                    case RunningKeys.RunningMC608: LastDeviceConnected = "MC608";break;
                    default: break;
                }

            }
            else
            {
                // No usable port was found, so both readiness visibilities flip and the start
                // button and the link are disabled whatever the connection type.
                ComPortReadyVisibility = System.Windows.Visibility.Collapsed;
                NoComPortVisibility = System.Windows.Visibility.Visible;
                StartConnectionEnabled = false;
                Connection.Message = "Please select a COM Port";
                Connection.LinkEnabled = false;
            }
        }
        public System.Windows.Visibility ComPortReadyVisibility
        {
            get => _comPortReadyVisibility;
            set
            {
                if (value != _comPortReadyVisibility)
                {
                    _comPortReadyVisibility = value;
                    OnPropertyChanged("ComPortReadyVisibility");
                }
            }
        }

        public System.Windows.Visibility NoComPortVisibility
        {
            get => _noComPortVisibility;
            set
            {
                if (value != _noComPortVisibility)
                {
                    _noComPortVisibility = value;
                    OnPropertyChanged("NoComPortVisibility");
                }
            }
        }
        public bool StartConnectionEnabled
        {
            get => _startConnectionEnabled;
            set
            {
                if (value != _startConnectionEnabled)
                {
                    _startConnectionEnabled = value;
                    OnPropertyChanged("StartConnectionEnabled");
                }
            }
        }

        #endregion

        #region  Configuration File 
        /// <summary>
        /// Serializes the current setup into a new ConfigFile and writes it as XML to the same path
        /// that LoadIniFile reads.
        /// </summary>
        public void SaveIniFile()
        {
            // The target folder must already exist; StreamWriter creates or overwrites the file
            // but does not create folders, and a missing folder ends in the catch below.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + DataSolutionPath + IniFileName;
            // The serializer writes ConfigFile's public members, so any value added here must also
            // be read back in LoadIniFile to survive a restart.
            System.Xml.Serialization.XmlSerializer writer = new System.Xml.Serialization.XmlSerializer(typeof(ConfigFile));
            try
            {
                TextWriter textWriter = new StreamWriter(path);
                ConfigFile aClass = new ConfigFile();

                //Common properties for MC406 and MC7000


                aClass._TempUnit = TempUnit;
                aClass._CommExcEnable = CommExcEnable;
                aClass._AdvancedMode = AdvancedMode;
                aClass._FactoryMode = FactoryMode;

                aClass._ViewEvents = ViewEvents;
                aClass._UserLanguage = UserLanguage;
                aClass._UserCommPort = UserCommPort;

                aClass._BackupFolder = BackupFolder;
                aClass._ConfFolder = ConfFolder;
                aClass._LogsFolder = LogsFolder;
                aClass._EventsFolder = EventsFolder;
                aClass._GraphFolder = GraphFolder;
                aClass._FirmwareFolder = FirmwareFolder;
                aClass._DownloadFolder = DownloadFolder;

                aClass._LogsFileType = LogsFileType;
                aClass._EventsFileType = EventsFileType;
                aClass._GraphFileType = GraphFileType;

                aClass._LogsSeparator = LogsSeparator;
                aClass._EventsSeparator = EventsSeparator;
                aClass._GraphSeparator = GraphSeparator;

                aClass._ConnectionPingInterval = ConnectionPingInterval;
                aClass._ConnectionWorkingInterval = ConnectionWorkingInterval;
                aClass._LogsUnit = LogsUnit;
                aClass._LogsFlowUnit = LogsFlowUnit;
                aClass._LogsFlowTimebase = LogsFlowTimebase;

                aClass._ConnectionType = ConnectionType;
                aClass._BaudRate = UserBaudrate;
                aClass._MbAddress = UserMbAddress;
                aClass._UserMbFramesDelay = UserMbFramesDelay;
                aClass._UserMbFramesDelayWr = UserMbFramesDelayWr;
                aClass._BTScanDuration = BTScanDuration;
                aClass._BTConnectionTime = BTConnectionTime;
                aClass._LastDeviceConnectedType = LastDeviceConnectedType;
                aClass._AppRestoreMode = AppRestoreMode;
                aClass._ZeroStabilitySNumber = ZeroStabilitySNumber;
                aClass._ZeroStabilityDevMax = ZeroStabilityDevMax;
                aClass._OffsetMax = OffsetMax;
                aClass._LogsToExportUser = LogsToExportUser;
                aClass._AutoSyncMode = AutoSyncMode;

                writer.Serialize(textWriter, aClass);
                textWriter.Close();

                // DataChanged is cleared only after serialization succeeds, so a failed write
                // keeps the unsaved-changes state.
                DataChanged = false;
            }
            catch (Exception e)
            {
                // The full exception text is shown, including its type and stack trace, not just
                // its message.
                System.Windows.MessageBox.Show("Can't write " + IniFileName + ":\r\n" + e.ToString(), "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reloads the configuration for the AppCfg and AllData modes and returns the mode that was
        /// active on entry. LoadIniFile reassigns AppRestoreMode from the file, so it is captured
        /// first.
        /// </summary>
        public RestoreMode RestoreAppManager()
        {
            // The restore button is enabled whatever the mode, including None.
            AppRestoreButtonEnable = true;
            RestoreMode active_mode = AppRestoreMode;

            switch (AppRestoreMode)
            {
                // AppCfg and AllData behave the same here: defaults are applied first, then the
                // file overrides whatever it contains. Any value not handled by the switch does
                // nothing.
                case RestoreMode.AppCfg:
                    SetDefaultIniValues();
                    LoadIniFile();
                    break;
                case RestoreMode.AllData:
                    SetDefaultIniValues();
                    LoadIniFile();
                    break;
                case RestoreMode.None:
                    break;
            }

            return active_mode;
        }

        /// <summary>
        /// The database is copied to ".bkp" before the delete, replacing any earlier ".bkp" file.
        /// The original file is then deleted.
        /// </summary>
        private void DeleteDatabase()
        {
            // CyvaLioDataBaseName starts with a backslash, so it is appended directly to
            // DataFolder.
            string ss = DataFolder + CyvaLioDataBaseName;

            if (File.Exists(ss))
            {
                // The copy finishes before the delete, so a failed copy throws before the database
                // is removed.
                File.Copy(ss, ss + ".bkp", true);
                File.Delete(ss);
            }
        }

        /// <summary>
        /// Deletes the backup list, the log register and the firmware update register if they
        /// exist.
        /// </summary>
        private void DeleteLogAndBackupFiles()
        {
            // The backup list is removed from the SettingsFolder in use when the method starts.
            if (File.Exists(SettingsFolder + BackupListFile))
                File.Delete(SettingsFolder + BackupListFile);

            var p = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // SettingsFolder is reassigned to the default location before the log register is
            // deleted. The log register is therefore removed from the default folder, and
            // SettingsFolder keeps the default path afterwards.
            SettingsFolder = p + DataSolutionPath + "settings";
            if (File.Exists(SettingsFolder + LogRegisterName))
                File.Delete(SettingsFolder + LogRegisterName);

            // Unlike the name constants, this file name is written inline with its own leading
            // backslash.
            if (File.Exists(FirmwareFolder + "\\UpdateRegister.xml"))
                File.Delete(FirmwareFolder + "\\UpdateRegister.xml");



        }

        /// <summary>
        /// Loads the setup at startup. LightMode is forced to false first because DataSolutionPath,
        /// and so the setup file path, depends on it.
        /// </summary>
        public void CheckAndLoadIniFile()
        {
            //Check if Light mode selected (Default Value false)
            LightMode = false;

            // When CheckAndCreateSetupFile returns true, defaults are applied before loading, so
            // the file then overrides them.
            if (CheckAndCreateSetupFile()) 
                SetDefaultIniValues();

            LoadIniFile();
        }

        /// <summary>
        /// Reads the XML setup file into the properties. Failing to open the file and failing to
        /// parse or apply it both show the same message and fall back to SetDefaultIniValues.
        /// </summary>
        private void LoadIniFile()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + DataSolutionPath + IniFileName;
            ConfigFile aClass = new ConfigFile();
            System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer(typeof(ConfigFile));
            try
            {


                // An exception here, such as a missing file or folder, skips to the outer catch
                // without a reader to close.
                TextReader textReader = new StreamReader(path);

                try
                {

                    // Deserialization or any assignment that throws moves to the inner catch,
                    // which closes the reader before applying defaults.
                    aClass = (ConfigFile)reader.Deserialize(textReader);

                    TempUnit = aClass._TempUnit;
                    CommExcEnable = aClass._CommExcEnable;
                    AdvancedMode = aClass._AdvancedMode;
                    FactoryMode = aClass._FactoryMode;
                    // Runs right after the three mode flags are loaded and before the remaining
                    // values are assigned.
                    UserLevelChange();

                    ViewEvents = aClass._ViewEvents;
                    UserLanguage = aClass._UserLanguage;
                    LogsUnit = aClass._LogsUnit;
                    LogsFlowUnit = aClass._LogsFlowUnit;
                    LogsFlowTimebase = aClass._LogsFlowTimebase;

                    // The stored language name must be a valid culture name; an unknown name makes
                    // GetCultureInfo throw, and the inner catch loads defaults. The culture is
                    // saved to the Settings store at once.
                    Settings.Default.CurrentCulture = CultureInfo.GetCultureInfo(aClass._UserLanguage);
                    Settings.Default.Save();

                    ConnectionPingInterval = aClass._ConnectionPingInterval;
                    ConnectionWorkingInterval = aClass._ConnectionWorkingInterval;

                    UserCommPort = aClass._UserCommPort;

                    BackupFolder = aClass._BackupFolder;
                    ConfFolder = aClass._ConfFolder;
                    LogsFolder = aClass._LogsFolder;
                    // The session logs folder starts equal to the loaded logs folder on every
                    // load.
                    SessionLogsFolder = LogsFolder;
                    EventsFolder = aClass._EventsFolder;
                    GraphFolder = aClass._GraphFolder;
                    FirmwareFolder = aClass._FirmwareFolder;
                    DownloadFolder = aClass._DownloadFolder;

                    LogsFileType = aClass._LogsFileType;
                    EventsFileType = aClass._EventsFileType;
                    GraphFileType = aClass._GraphFileType;

                    LogsSeparator = aClass._LogsSeparator;
                    EventsSeparator = aClass._EventsSeparator;
                    GraphSeparator = aClass._GraphSeparator;

                    //Not visible to the user
                    ConnectionType = aClass._ConnectionType;
                    UserBaudrate = aClass._BaudRate;
                    UserMbAddress = aClass._MbAddress;
                    UserMbFramesDelay = aClass._UserMbFramesDelay;
                    UserMbFramesDelayWr = aClass._UserMbFramesDelayWr;
                    BTScanDuration = aClass._BTScanDuration;
                    BTConnectionTime = aClass._BTConnectionTime;
                    // Both running flags on the shared connection manager are cleared on every
                    // load, whatever the file contains.
                    Connection.IrComRunning = false;
                    Connection.BluetoothRunning = false;
                    LastDeviceConnectedType = aClass._LastDeviceConnectedType;
                    AppRestoreMode = aClass._AppRestoreMode;
                    ZeroStabilitySNumber = aClass._ZeroStabilitySNumber;
                    ZeroStabilityDevMax = aClass._ZeroStabilityDevMax;
                    OffsetMax = aClass._OffsetMax;
                    LogsToExportUser = aClass._LogsToExportUser;
                    AutoSyncMode = aClass._AutoSyncMode;


                    // Cleared after all values are assigned, so the freshly loaded state counts as
                    // saved.
                    DataChanged = false;
                    textReader.Close();
                }
                catch 
                {
                    textReader.Close();
                    System.Windows.MessageBox.Show("Can't read " + IniFileName + "\r\nDefaul setup will be loaded", "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    SetDefaultIniValues();
                }
            }
            catch 
            {
                System.Windows.MessageBox.Show("Can't read " + IniFileName + "\r\nDefaul setup will be loaded", "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
                SetDefaultIniValues();
            }
        }
        #endregion

        /// <summary>
        /// Hidden class
        /// </summary>
        public ConnectionManager Connection => ConnectionManager.Instance;

        /// <summary>
        /// Light mode data settings path
        /// </summary>
        public string DataSolutionPath
        {
            // LightMode takes precedence over the beta flag, so there are three separate data
            // roots. Each path starts and ends with a backslash so that it can sit between the
            // local application data root and a file or folder name.
            get
            {
                if (LightMode)
                {
                    return "\\Garvavan International Srl\\CyvaLioLight\\";
                }
                else
                {
                    if (IsBetaVersion)
                        return "\\Garvavan International Srl\\CyvaLioBeta\\";
                    else
                        return "\\Garvavan International Srl\\CyvaLio\\";
                }
            }
        }

        /// <summary>
        /// Ini File Name in Setup Directory
        /// </summary>
        public string IniFileName
        {
            // For example, if version_rel were "2.1", the non-beta name would be "CyvaLio_2.1.xml"
            // and the beta name "CyvaLio_2.1B52.xml". Each release therefore reads and writes its
            // own setup file.
            get
            {
                if (IsBetaVersion)
                    return "CyvaLio_" + version_rel + "B" + BetaVersion + ".xml";
                else
                    return "CyvaLio_" + version_rel + ".xml";
            }
        }

        /// <summary>
        /// Menu File Name in Conf Directory
        /// </summary>
        public string MenuFileName(string _device)
        {
            // For example, "MC406" gives "\MenuCfg_MC406.xml". The leading backslash lets the name
            // be appended directly to a folder path.
            return "\\MenuCfg_" + _device + ".xml";
        }

        /// <summary>
        /// MC406 Data Base File in Conf Folder
        /// </summary>
        public string MC406_DataBase_File => "\\" + "MC406" + ".xml";

        /// <summary>
        /// Like most file-name constants here, this one begins with a backslash for direct
        /// concatenation to a folder. CryptoKeyFileName is the exception and needs a separator from
        /// the caller.
        /// </summary>
        public string MC406_WebDataBase_File => "\\" + "EEPROM_MC406" + ".xml";

        /// <summary>
        /// MC808 Data Base File in Conf Folder
        /// </summary>
        public string MC808_DataBase_File => "\\" + "MC808" + ".xml";

        /// <summary>
        /// M7000 Data Base File in Conf Folder
        /// </summary>
        public string MC7000_DataBase_File => "\\" + "MC7000" + ".xml";

        /// <summary>
        /// Backup File List in Settings Folder
        /// </summary>
        public string BackupListFile => "\\" + "BackupFilesList" + ".xml";

        /// <summary>
        /// Licence Registry File
        /// </summary>
        public string LicenceRegistryFile => "\\" + "LicenceRegistry" + ".crypt";

        /// <summary>
        /// CryptoKey file name
        /// </summary>
        public string CryptoKeyFileName => "GarvavanCryptoKey" + ".key";

        /// <summary>
        /// Log Register Name in Settings Folder
        /// </summary>
        public string LogRegisterName => "\\LogRegister.xml";

        /// <summary>
        /// CyvaLio Database name
        /// </summary>
        public string CyvaLioDataBaseName => "\\CyvaLioLocalDB" + ".sqlite";

        public string NetworkDataBaseName => "\\NetworkInfo" + ".sqlite";

        /// <summary>
        /// CyvaLio Events Table parameters
        /// </summary>
        public string EventsTableName { get => "EventsTable"; }

        /// <summary>
        /// Table names are plain identifiers without separators, unlike the file-name properties.
        /// </summary>
        public string EventsDevicesTableName { get => "EventsDevicesTable"; }

        public string DataLogsTableName { get => "DataLogsTable"; }

        public string DataLogsTableMC608Name { get => "DataLogsTableMC608"; }

        public string DataLogsDevicesTableName { get => "DataLogsDevicesTable"; }

        public string BluetoothDevicesTableName { get => "BluetoothDevicesTable"; }

        public string BackupTableName { get => "BackupTable"; }

        public string UpdateTableName { get => "UpdateTable"; }

        public string GsmEventsTableName { get => "GsmEvents"; }

        public string NetworksTableName { get => "NetworksInfoTable"; }

        /// <summary>
        /// Root Folder
        /// </summary>
        public string InstallationFolder
        {
            // Returns the folder of the running executable with a trailing backslash, so subfolder
            // names can be appended directly. The process is queried again on each access.
            get 
            {
                return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\";
            }
        }

        /// <summary>
        /// 16-Bit Flash Programmer.exe
        /// </summary>
        public string MC608_Bootloader
        {
            get
            {
                // The executable path is wrapped in quotes so that a folder path with spaces stays
                // one command token.
                return "\"" + InstallationFolder + "16-Bit Flash Programmer.exe" + "\"";
            }
        }

        public string MC608_BootArgument(string _com, string _filename)
        {
            // For example, ("COM3", "C:\fw\a.hex") gives " -i COM3 "C:\fw\a.hex"". The leading
            // space lets it follow the quoted executable path, and only the file name is quoted.
            return " -i " + _com + " " + "\"" + _filename + "\"";
        }

        public string MC608_BootPassword => "BOOT_PASSWORD_PLACEHOLDER";

        public string ReleaseNotesFile => InstallationFolder + "ReleaseNotes.txt";

        //********************* Beta release *************************
        public bool IsBetaVersion { get => false; } //Should be true if is RC version
        /// <summary>
        /// Used only in names built while IsBetaVersion is true, namely IniFileName and AppVersion.
        /// </summary>
        public byte BetaVersion { get => 52; }
        public string BrandMainSwBetaUri { get => "http://updates.example/software_firmware_info/cyvaliobeta_upgrade.zip"; }

        public System.Windows.Visibility BetaVisibility
        {
            get => _betaVisibility;
            set
            {
                if (value != _betaVisibility)
                {
                    _betaVisibility = value;
                    OnPropertyChanged("BetaVisibility");
                }
            }
        }

        /// <summary>
        /// Current Application Version
        /// </summary>
        public string AppVersion
        {
            get
            {
                if (IsBetaVersion)
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5) + "B" + BetaVersion.ToString();
                else
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5);
            }
        }
        public string AppVersionLight
        {
            get
            {
                // The light variant appends a fixed 3 as its beta number instead of BetaVersion.
                if (IsBetaVersion)
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5) + "B" + 3;
                else
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5);
            }
        }

        /// <summary>
        /// FwFolderPath inside the application
        /// </summary>
        public string FwFolderPath
        {
            get
            {
                // Unlike InstallationFolder, this path has no trailing backslash, so callers must
                // add a separator before a file name.
                return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\fw";
            }
        }

        public string UserManual
        {
            get
            {
                // A fixed manual page under the "manual" subfolder of the executable's folder.
                return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\manual\\MC406_User_Inreface_Manual.html";
            }
        }
    }
}
