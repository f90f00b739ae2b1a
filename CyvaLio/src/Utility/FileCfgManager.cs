/*
 * Saves, lists and restores device configuration backups. WriteBackupFile writes either the Modbus
 * register image, when Connection.ModbusRunning is set, or a List<ParameterInfo> of device
 * parameters as XML .bkp files. Entries are tracked both in an SQLite store reached through
 * SqLiteDataAccess and in an XML list file in the settings folder. The Load and Check methods
 * rebuild CommonResources.BackupFileList and BackupFileListFiltered from those registries,
 * enabling entries whose converter id matches the current device. Restores either copy registers
 * into the MC608 image or pass a file to the UploadFile window, and the upload bar follows
 * Connection.UpdateParamsRequest.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.Modbus;
using UniversalConnect.StdCommands;
using System.IO;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using PelneTia;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Reached through Instance. Deriving from ObservableObject lets the upload bar properties
    /// below raise change notifications through OnPropertyChanged for bound views.
    /// </summary>
    public class FileCfgManager: ObservableObject
    {

        private List<SaveParam> SaveParamsList = new List<SaveParam>();

        public class SaveParam
        {
            public string Name { get; set; }
            public MBRegType Type { get; set; }
            public string ValAsString { get; set; }
            public ushort Address { get; set; }
            public ushort AddressEnd { get; set; }
        }

        public enum MBRegType
        {
            MB_FloatParam,
            MB_RegisterParam,
            MB_UInt32Param,
            MB_Int32Param,
            MB_StringaParam
        }

        /// <summary>
        /// XML record for one saved parameter; a backup or restore file is a serialized
        /// List&lt;ParameterInfo&gt;. Its first entry is a header marked by GroupName
        /// "FileXMLInfo". In backups, Name holds the converter id, Index the running key as an int,
        /// Description the sensor id and ValAsString the save time. In restore files, Name is
        /// "DEVICE_XML" and Description is the running XML file name. LoadParametersList skips
        /// entries with that group name.
        /// </summary>
        [Serializable()]
        public class ParameterInfo
        {
            public Int32 Index;
            public string Name;
            public string Description;
            public UInt32 Value;
            public string ValAsString;
            public string GroupName;
            public UInt16 Address;
            public UInt16 AddressEnd;
        }
        /// <summary>
        /// Chooses whether UpdateBackupFilesList adds the given record to BackupFileList or removes
        /// it, before the XML list file is rewritten.
        /// </summary>
        public enum UpdateBackupMode
        {
            Add,
            Remove,
        }
        /// <summary>
        /// Stored as text in BackupFile.SaveMode through ToString, so checks compare against
        /// strings such as "FwUpdate". SaveBackupFile maps Auto, User, FwUpdate and Compare to the
        /// suffixes _auto.bkp, _user.bkp, _fwupdate.bkp and _cmp.bkp. Imported has no case there
        /// and is passed by ImportBackup. FwUpdate entries are left out of the UI lists and handed
        /// to CheckOptionsEnabled, and Compare backups are written but not added to the SQLite
        /// store.
        /// </summary>
        public enum BackupFileModes
        {
            Auto,
            User,
            Imported,
            FwUpdate,
            Compare
        }


        /// <summary>
        /// Backing field for Instance; null until the first read of that property.
        /// </summary>
        private static FileCfgManager _instance;

        /// <summary>
        /// Full path of the most recent file named by SaveBackupFile, replaced on every call.
        /// ImportBackup declares its own local of the same name and leaves this field alone.
        /// </summary>
        public string BackupFileName;
        /// <summary>
        /// Path of the last restore file built by RestoreParamList inside the backup folder.
        /// </summary>
        public string RestoreFileName;

        #region IMPLEMENT CLASS
        /// <summary>
        /// Shortcuts to other singletons. Each read calls the target's Instance getter, so no
        /// reference is cached in this class.
        /// </summary>
        public Parameters DeviceParameters => Parameters.Instance;
        public Protocol ModbusProtocol => Protocol.Instance;
        public CommonResources CommResources => CommonResources.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;

        public UIElements UserInterface => UIElements.Instance;

        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        #endregion

        /// <summary>
        /// Working list of ParameterInfo records, replaced with a new list by WriteBackupFile and
        /// WriteRestoreFile. GetListToUpload clears and refills it rather than creating one, so one
        /// of those two methods has to have run first.
        /// </summary>
        private List<ParameterInfo> ParList;
        /// <summary>
        /// Result of GetListToUpload. It is replaced only when that call produced at least one
        /// record; otherwise the list from the previous call is returned again.
        /// </summary>
        private List<ITargetWritable> ListaToUpload;
        /// <summary>
        /// File path handed to the UploadFile window by StartUploadWindow. RestoreParamList and
        /// OpenBackupFile set it just before opening the window.
        /// </summary>
        private string UploadFileName;
        /// <summary>
        /// Upload mode passed along with UploadFileName: Configuration for restore files, Backup
        /// for backups picked from the list.
        /// </summary>
        private Tools.UploadFileViewModel.UploadModes UploadMode;
        #region CONSTRUCTOR DE-CONSTRUCTOR
        /// <summary>
        /// Subscribes to the connection's PropertyChanged so that UpdateParamsRequest turning to
        /// Success or Fail is shown on the upload bar. Each constructed instance adds its own
        /// handler.
        /// </summary>
        public FileCfgManager()
        {
            Connection.PropertyChanged += Connection_PropertyChanged;
        }

        /// <summary>
        /// Creates the manager on first read and returns the same object afterwards, so the
        /// constructor's subscription runs once for callers that go through this property.
        /// </summary>
        public static FileCfgManager Instance
        {
            get
            {
                    if (_instance == null)
                    {
                        _instance = new FileCfgManager();
                    }

                    return _instance;
            }
        }


        #endregion

        #region VARIABLES AND PROPERTY

        #endregion


        /// <summary>
        /// Builds the record written to a restore file, using the given backup value instead of the
        /// parameter's current text. When _par is null or CheckUnwritablePar rejects it, the
        /// returned ParameterInfo keeps all default fields. Callers treat Name == null as the
        /// signal to leave that record out.
        /// </summary>
        public ParameterInfo SetRestorePar(string _restoreValue, ParameterView _par, string _group)
        {
            ParameterInfo par = new ParameterInfo();
            if (CheckUnwritablePar(_par))
            {
                par.GroupName = _group;
                par.Name = _par.Name;
                par.Index = _par.Index;
                par.Description = _par.Description;
                par.ValAsString = _restoreValue;

            }

            return par;
        }
        /// <summary>
        /// Same shape as SetRestorePar, but the value is the text the ParameterView currently
        /// shows. A rejected or null parameter again yields a record whose Name is null.
        /// </summary>
        public ParameterInfo SetSavePar(ParameterView _par, string _group)
        {
            ParameterInfo par = new ParameterInfo();
            if (CheckUnwritablePar(_par))
            {
                par.GroupName = _group;
                par.Name = _par.Name;
                par.Index = _par.Index;
                par.Description = _par.Description;
                par.ValAsString = _par.ValAsString;

            }

            return par;
        }
        /// <summary>
        /// Variant used by WriteBackupFile: the value comes from _par.Info.ValAsString, the
        /// underlying target variable, rather than from the view's own ValAsString.
        /// </summary>
        public ParameterInfo SetSaveParBackup(ParameterView _par, string _group)
        {
            ParameterInfo par = new ParameterInfo();
            if (CheckUnwritablePar(_par))
            {
                par.GroupName = _group;
                par.Name = _par.Name;
                par.Index = _par.Index;
                par.Description = _par.Description;
                par.ValAsString = _par.Info.ValAsString;
            }

            return par;
        }

        /// <summary>
        /// Returns true when a parameter may be saved to or restored from a file, and false when it
        /// must be left out. Checks run in order: a null parameter, then names excluded for every
        /// device, then the GSM name rules, then the lists for the MC406 and MC7000 running keys.
        /// Any name that passes all of them returns true.
        /// </summary>
        public bool CheckUnwritablePar(ParameterView par)
        {
            if (par == null) return false;

            // Packs firmware version and revision into one number for the threshold checks below:
            // version 1 with revision 43 gives 1 * 100 + 43 = 143.
            int _FWver = (DeviceMeasures.FwVersion.Value * 100) + DeviceMeasures.FwRevision.Value;


            // Exact name matches here are excluded whatever the running key or firmware.
            switch (par.Name)
            {
                case "EE_FW_V":
                case "EE_FW_R":
                case "SEE_KEY":
                case "EE_FW_EXECUTION_EN":
                case "EE_ACC_TOT_START_1":
                case "EE_ACC_TOT_START_2":
                case "EE_ACC_TOT_START_3":
                case "EE_BASE_SEC":
                case "EE_uAh_LEFT":
                case "EE_MCOUNT":
                case "EE_uAh_TOT":
                case "EE_AWAKE_SEC":
                case "EE_ACC_START":
                case "EE_ACC_PART_START_1":
                case "EE_ACC_PART_START_2":
                case "EE_ACC_PART_START_3":
                case "EE_OPERATION_AT_REBOOT":
                case "EE_MODBUS_RESET_PERIOD":
                case "EE_CUSTOMIZED_DEV_NAME":
                case "EE_EVENTLOG_FIRST_IDX":
                case "EE_CUSTIMIZED_CONV_ID":
                case "EE_EVENTLOG_NEXT_IDX":
                case "EE_EVENTLOG_INDEXEX_BASE":
                case "EE_EVENTLOG_RECORDS_BASE":
                case "SEE_PULSE_VOL_OLD":
                case "SEE_UT_PULSE_OLD":
                case "EE_BATT_AUTOSAVE":
                case "EE_PROTOCOL_V":
                case "EE_PROTOCOL_R":
                case "EE_CUSTIMIZED_SENSOR_ID":
                case "EE_CUSTOMIZED_SENSOR_MODEL":
                case "EE_CUSTOMIZED_INFO_ENABLE":
                    return false;
                default:
                    {
                        // Substring tests. The two names that stay included are checked before the
                        // broad "EE_GSM" exclusion, because "EE_GSMinstalled" also contains
                        // "EE_GSM" and would otherwise be dropped. A true returned here skips the
                        // model-specific lists that follow.
                        if (par.Name.Contains("EE_GSMinstalled") || par.Name.Contains("EE_GSM_cfg_timeout"))
                            return true;
                        else if (par.Name.Contains("EE_GSM"))
                            return false;

                        // Extra exclusions that apply only while the running key is MC406.
                        if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC406)
                        {
                            switch (par.Name)
                            {
                                

                                case "EE_PULSE_LENGTH_MC808":
                                case "SEE_STD_DEV_THRESHOLD":
                                case "SEE_STD_DEV_N_SAMPLES":
                                case "SEE_TMEAS_SD24_808":
                                case "SEE_ADC_GAIN_808_8":
                                case "SEE_ADC_GAIN_808_1":
                                case "SEE_ADC_GAIN_808_2":
                                case "SEE_ADC_GAIN_808_4":
                                case "SEE_CMV_STAB_ALARM":
                                case "SEE_CUTOFF_DIV1000":
                                case "SEE_TMEAS_SD24_808_QUAD":
                                case "SEE_TMEAS_SD24_808_HALF":
                                case "SEE_TMEAS_SD24_808_FAST":
                                case "SEE_TMEAS_SD24_808_SINGLE":
                                case "SEE_TMEAS_SD24_808_DOUBLE":
                                case "SEE_SAVED_COIL_RESISTANCE":
                                case "SEE_TMEAS_SD24_808_QUART":
                                case "SEE_AUTOADJ_COIL_CURRENT":
                                case "SEE_SELECT_LINEARIZATION":
                                case "SEE_ADC_GAIN_808":
                                case "SEE_ADC_GAIN_808_16":
                                case "SEE_ADC_GAIN_808_32":
                                case "SEE_ADC_GAIN_808_64":
                                case "SEE_COIL_BOOST_COMP":
                                case "SEE_READ_STEP_N_AVG":
                                case "SEE_ADC_GAIN_808_128":
                                case "SEE_COIL_CURRENT_SET":
                                case "SEE_SAVED_AUTOSET_DN":
                                case "SEE_EXC_PAUSE_808":
                                case "SEE_SAVED_STD_DEV":
                                case "SEE_MAX_COIL_BOOST_POW":
                                case "SEE_SAVED_STAB_TIME_MS":
                                case "SEE_SAVED_COIL_CURRENT":
                                case "SEE_CMV_OPTION":
                                case "SEE_SAVED_COIL_COMPENSATION":
                                    return false;
                                default:
                                    {
                                        // EE_DISPLAY_TYPE is left out on MC406 firmware packed
                                        // below 143. Revision 42 of version 1 gives 142 and
                                        // returns false, while 143 breaks out, passes the MC7000
                                        // check and reaches true.
                                        if (_FWver < 143)
                                            if (par.Name == "EE_DISPLAY_TYPE")
                                                return false;
                                        break;
                                    }
                            }
                        }

                        // Extra exclusions that apply only while the running key is MC7000. Since
                        // the running key holds one value at a time, at most one of these two
                        // blocks runs.
                        if (DeviceParameters.RunningKey == Parameters.RunningKeys.MC7000)
                        {
                            switch (par.Name)
                            {
                                case "ACC_LOST_PAGE":
                                case "EE_LOST_ACC_TOT":
                                case "EE_LOST_TOT_START_DATE":
                                case "EE_LOST_TOT_EV_COUNTER":
                                case "EE_LOST_TOT_DURATION":
                                case "EE_LOST_ACC_CURR":
                                case "EE_LOST_CURR_DATE":
                                case "EE_LOST_CURR_DURATION":
                                case "EE_ACC_TOT_START_1":
                                case "EE_ACC_TOT_START_2":
                                case "EE_ACC_TOT_START_3":
                                case "EE_ACC_PART_START_1":
                                case "EE_ACC_PART_START_2":
                                case "EE_ACC_PART_START_3":
                                    return false;
                                default:
                                    {
                                        // EE_DETECT_PWR_INTERR is left out on MC7000 firmware
                                        // packed below 103; for example, version 1 revision 2
                                        // gives 102.
                                        if (_FWver < 103)
                                            if (par.Name == "EE_DETECT_PWR_INTERR")
                                                return false;
                                        break;
                                    }
                            }
                        }

                        // Every name not excluded above is kept.
                        return true;
                    }
            }
        }

        /// <summary>
        /// Refreshes the backup list from the SQLite store. Each record whose file is gone is
        /// removed from the store, and the rest are appended to BackupFileList, which this method
        /// does not clear first. With the Modbus running key only Modbus backups are listed.
        /// Otherwise FwUpdate backups are held aside, the last one seen being kept, and all others
        /// are listed. If the store holds no backup for the current converter id an Auto backup is
        /// written, and an MC406 device with a held FwUpdate backup then goes through
        /// CheckOptionsEnabled.
        /// </summary>
        public void CheckBackupPresence()
        {
            List<CommonResources.BackupFile> backupList = SqLiteDataAccess.GetBackupList(null);
            CommonResources.BackupFile _updateBackup = null;

            foreach (CommonResources.BackupFile _backup in backupList)
            {
                // A stored record whose file no longer exists is dropped from the store and not
                // listed.
                if (!File.Exists(_backup.FileID))
                {
                    SqLiteDataAccess.Instance.RemoveBackup(_backup);
                    continue;
                }

                if (DeviceParameters.RunningKey == Parameters.RunningKeys.Modbus)
                {
                    if (_backup.RunningKey == Parameters.RunningKeys.Modbus)
                        CommonResources.Instance.BackupFileList.Add(_backup);
                }
                else
                {
                    // SaveMode holds the enum name as text, so the comparison is against
                    // "FwUpdate".
                    if (_backup.SaveMode == FileCfgManager.BackupFileModes.FwUpdate.ToString())
                    {
                        _updateBackup = _backup;
                    }
                    else
                        CommonResources.Instance.BackupFileList.Add(_backup);
                }
            }

            // The converter id comes from the MC608 image when the running key is Modbus and from
            // the UI variable otherwise. This keys off RunningKey, while WriteBackupFile uses
            // Connection.ModbusRunning to choose the same source.
            string backupID;
            if (DeviceParameters.RunningKey == Parameters.RunningKeys.Modbus)
                backupID = Modbus.MC608.Instance.ConverterID.ValAsString;
            else
                backupID = UserInterface.ConverterId.ValAsString;

            // The first query result is discarded and replaced by the records for this converter
            // id only.
            backupList.Clear();
            backupList = SqLiteDataAccess.GetBackupList(backupID);
            if (backupList.Count == 0)
            {
                // SaveBackupFile goes on through WriteBackupFile, which stores the new record and
                // reloads both lists through LoadBackupList.
                SaveBackupFile(false, FileCfgManager.BackupFileModes.Auto);
            }

            // The held FwUpdate backup is checked even when an Auto backup was just written.
            if (_updateBackup != null && DeviceParameters.RunningKey == Parameters.RunningKeys.MC406)
                CheckOptionsEnabled(_updateBackup);
        }
        /// <summary>
        /// Refreshes the backup list from the XML list file instead of the SQLite store. The list
        /// file in the settings folder is seeded from the backup folder copy or created empty. It
        /// is rebuilt from the .bkp files on disk when it holds fewer entries than there are files,
        /// and is then read into BackupFileList. An Auto backup is written when no entry matches
        /// the current converter id; otherwise a matching FwUpdate backup on an MC406 device goes
        /// to CheckOptionsEnabled. Errors end the method with a message box naming the list file.
        /// </summary>
        public void CheckBackupFilePresence()
        {
            List<CommonResources.BackupFile> backupList = new List<CommonResources.BackupFile>();
            XmlSerializer deserializerBackup = new XmlSerializer(typeof(List<CommonResources.BackupFile>));
            CommonResources.BackupFile _updateBackup = null;

            try
            {
                // Paths are joined by plain concatenation, so the folder text is followed directly
                // by the list file name.
                string backupSourcefile = CommonResources.Instance.BackupFolder + CommonResources.Instance.BackupListFile;
                string backupFile = CommonResources.Instance.SettingsFolder + CommonResources.Instance.BackupListFile;


                // Without a settings copy, the backup folder's list file is copied in with
                // overwrite allowed. When neither exists, an Auto backup is written first and then
                // an empty list file is created.
                if (!File.Exists(backupFile))
                {
                    if (File.Exists(backupSourcefile))
                    {
                        File.Copy(backupSourcefile, backupFile,true);
                    }
                    else
                    {
                        SaveBackupFile(false, FileCfgManager.BackupFileModes.Auto);
                        // An empty file is enough. Reading it below fails inside the swallowed
                        // catch and leaves backupList empty, which then triggers the rebuild when
                        // .bkp files exist, or the Auto backup when none do.
                        using (FileStream fs = File.Create(backupFile))
                        {
                            fs.Close();
                        }
                    }
               }

                TextReader readerBackup = new StreamReader(backupFile);
                try
                {
                    try
                    {
                        // A list file that cannot be parsed is treated as empty rather than as an
                        // error.
                        backupList = (List<CommonResources.BackupFile>)deserializerBackup.Deserialize(readerBackup);
                    }
                    catch { }
                    readerBackup.Close();

                    // Rebuild rule: fewer list entries than .bkp files, say 2 entries against 3
                    // files, means the list is out of date. The list file and BackupFileList are
                    // reset, and each file is parsed by AddBackupFile without storing it in
                    // SQLite. UpdateBackupFilesList(Add) then appends every parsed record that has
                    // a converter id and rewrites the list file. Each rebuilt record gets SaveMode
                    // "Auto", whatever the file's suffix.
                    string[] files = Directory.GetFiles(CommonResources.Instance.BackupFolder, "*.bkp");
                    if (backupList.Count < files.Length)
                    {
                        File.Delete(backupFile);
                        CommResources.BackupFileList.Clear();
                        using (FileStream fs = File.Create(backupFile))
                        {
                            fs.Close();
                        }
                        backupList.Clear();
                        foreach (string file in files)
                        {
                            CommonResources.BackupFile _added = AddBackupFile(file, FileCfgManager.BackupFileModes.Auto, false);
                            if (_added != null)
                                UpdateBackupFilesList(_added, FileCfgManager.UpdateBackupMode.Add);
                        }
                        // BackupFileList is emptied again because the loop below repopulates it
                        // from the rewritten list file; keeping the rebuilt entries would list
                        // each of them twice.
                        CommResources.BackupFileList.Clear();

                        readerBackup = new StreamReader(backupFile);
                        try
                        {
                            backupList = (List<CommonResources.BackupFile>)deserializerBackup.Deserialize(readerBackup);
                        }
                        catch { }
                        readerBackup.Close();
                    }

                    // Stays true until some entry's ConverterID contains the current converter id.
                    // A true value at the end asks for a fresh Auto backup.
                    bool _checkAutoBackup = true;
                    foreach (CommonResources.BackupFile _backup in backupList)
                    {
                        // In Modbus mode every entry is listed whatever its converter id. The id
                        // test only decides whether an Auto backup is needed, and FwUpdate entries
                        // are not set aside.
                        if (Connection.ModbusRunning)
                        {
                            CommonResources.Instance.BackupFileList.Add(_backup);
                            if (_backup.ConverterID.Contains(Modbus.MC608.Instance.ConverterID.ValAsString))
                                _checkAutoBackup = false;
                        }
                        else
                        {
                            // Outside Modbus mode, only entries whose id contains the current
                            // converter id are listed. A matching FwUpdate entry is held for
                            // CheckOptionsEnabled instead, the last one seen winning. Contains
                            // also matches partial ids: current id "123" matches a stored "A1234".
                            if (_backup.ConverterID != null)
                            {
                                if (_backup.ConverterID.Contains(UserInterface.ConverterId.ValAsString))
                                {
                                    _checkAutoBackup = false;
                                    if (_backup.SaveMode == FileCfgManager.BackupFileModes.FwUpdate.ToString())
                                    {
                                        _updateBackup = _backup;
                                    }
                                    else
                                        CommonResources.Instance.BackupFileList.Add(_backup);
                                }
                            }
                        }
                    }
                    // _updateBackup is only set on a converter id match, which also clears
                    // _checkAutoBackup, so the options check can run only when no Auto backup is
                    // written.
                    if (_checkAutoBackup)
                    {
                        SaveBackupFile(false, FileCfgManager.BackupFileModes.Auto);
                    }
                    else if (_updateBackup != null && DeviceParameters.RunningKey == Parameters.RunningKeys.MC406)
                    {

                        CheckOptionsEnabled(_updateBackup);
                    }
                }
                catch (Exception ex)
                {
                    // The inner handler closes the reader before reporting. The outer one catches
                    // failures from copying or creating the list file, which are raised before any
                    // reader exists.
                    readerBackup.Close();
                    MessageBox.Show(CommonResources.Instance.BackupListFile + " :\r\n" + ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonResources.Instance.BackupListFile + " :\r\n" + ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Carries option settings from a firmware-update backup onto the device. The backup's
        /// parameters are read. For EnableBoard420mA, GSM_IsInstalled, EnableBoardBTRS485 and
        /// PressureOption, each stored value that differs from the current UI variable is assigned
        /// to it, and a WriteEEPROM command is appended to Connection.CommandsToSend. The commands
        /// are only queued here. The backup is then deleted through DeleteBackup. Any failure shows
        /// a message and returns, leaving the backup in place.
        /// </summary>
        public void CheckOptionsEnabled(CommonResources.BackupFile _updateBackup)
        {
            List<ParameterInfo> cfgParList = new List<ParameterInfo>();

            XmlSerializer deserializer = new XmlSerializer(typeof(List<ParameterInfo>));
            try
            {
                TextReader readerCfg = new StreamReader(_updateBackup.FileID);
                string _updateIdFw = string.Empty;

                try
                {
                    cfgParList = (List<ParameterInfo>)deserializer.Deserialize(readerCfg);
                    bool measErrEn = false;
                    foreach (ParameterInfo par in cfgParList)
                    {
                        // Names are matched with Contains, so any parameter whose name includes
                        // the substring takes this branch.
                        if (par.Name.Contains("EE_ENABLE_BOARD_4_20_MA"))
                        {
                            // This option is stored as number text and parsed with Convert.ToByte.
                            // Text outside 0 to 255, or text that is not numeric, throws and ends
                            // the method in the catch below.
                            byte _en = Convert.ToByte(par.ValAsString);
                            if (_en != UserInterface.EnableBoard420mA.Value)
                            {
                                UserInterface.EnableBoard420mA.Value = _en;
                                WriteEEPROM wcmd = new WriteEEPROM(Connection.portHandler);
                                wcmd.Variable = UserInterface.EnableBoard420mA;
                                Connection.CommandsToSend.Add(wcmd);
                                _updateIdFw += "4/20 mA;";
                            }
                        }
                        if (par.Name.Contains("EE_GSMinstalled"))
                        {
                            // Enum options are stored as display text, so EnumTechUnitConverter
                            // maps the text back to an option index by trial. Text matching no
                            // option returns the variable's current value, which then counts as
                            // unchanged and queues nothing.
                            byte _en = EnumTechUnitConverter(UserInterface.GSM_IsInstalled, par.ValAsString);
                            if (_en != UserInterface.GSM_IsInstalled.Value)
                            {
                                UserInterface.GSM_IsInstalled.Value = _en;
                                WriteEEPROM wcmd = new WriteEEPROM(Connection.portHandler);
                                wcmd.Variable = UserInterface.GSM_IsInstalled;
                                Connection.CommandsToSend.Add(wcmd);
                                _updateIdFw += "GSM;";
                            }
                        }
                        if (par.Name.Contains("EE_ENABLE_BOARD_BT_RS485"))
                        {
                            byte _en = EnumTechUnitConverter(UserInterface.EnableBoardBTRS485, par.ValAsString);
                            if (_en != UserInterface.EnableBoardBTRS485.Value)
                            {
                                UserInterface.EnableBoardBTRS485.Value = _en;
                                WriteEEPROM wcmd = new WriteEEPROM(Connection.portHandler);
                                wcmd.Variable = UserInterface.EnableBoardBTRS485;
                                Connection.CommandsToSend.Add(wcmd);
                                _updateIdFw += "4/20 mA;";
                            }
                        }
                        if (par.Name.Contains("EE_PRESS_OPTION"))
                        {
                            byte _en = EnumTechUnitConverter(UserInterface.PressureOption, par.ValAsString);
                            if (_en != UserInterface.PressureOption.Value)
                            {
                                UserInterface.PressureOption.Value = _en;
                                WriteEEPROM wcmd = new WriteEEPROM(Connection.portHandler);
                                wcmd.Variable = UserInterface.PressureOption;
                                Connection.CommandsToSend.Add(wcmd);
                                // measErrEn is raised only when the pressure option changes and
                                // the new value is 1. If the device already had 1, the calibration
                                // pass below is skipped.
                                if (_en == 1)
                                    measErrEn = true;
                                _updateIdFw += "Pressure;";
                            }
                        }

                    }
                    // The calibration values are applied in a second pass, after the whole list
                    // has been scanned, so their position in the file relative to EE_PRESS_OPTION
                    // does not matter.
                    if (measErrEn)
                    {
                        foreach (ParameterInfo par in cfgParList)
                        {
                            if (par.Name.Contains("EE_PMEAS_TIME"))
                            {
                                byte _en = Convert.ToByte(par.ValAsString);
                                if (_en != UserInterface.PressureMeasurePeriod.Value)
                                {
                                    UserInterface.PressureMeasurePeriod.Value = _en;
                                    WriteEEPROM wcmd = new WriteEEPROM(Connection.portHandler);
                                    wcmd.Variable = UserInterface.PressureMeasurePeriod;
                                    Connection.CommandsToSend.Add(wcmd);
                                }

                            }
                            if (par.Name.Contains("EE_PRESS_PROBE_CAL"))
                            {
                                // Float text is parsed with Convert.ToSingle, which follows the
                                // current culture's decimal separator.
                                float _en = Convert.ToSingle(par.ValAsString);
                                if (_en != UserInterface.PressProbeCalGain.Value)
                                {
                                    UserInterface.PressProbeCalGain.Value = _en;
                                    WriteEEPROM wcmd = new WriteEEPROM(Connection.portHandler);
                                    wcmd.Variable = UserInterface.PressProbeCalGain;
                                    Connection.CommandsToSend.Add(wcmd);
                                }

                            }
                            if (par.Name.Contains("PRESS_PROBE_CAL_OFFSET"))
                            {
                                float _en = Convert.ToSingle(par.ValAsString);
                                if (_en != UserInterface.PressProbeCalOffset.Value)
                                {
                                    UserInterface.PressProbeCalOffset.Value = _en;
                                    WriteEEPROM wcmd = new WriteEEPROM(Connection.portHandler);
                                    wcmd.Variable = UserInterface.PressProbeCalOffset;
                                    Connection.CommandsToSend.Add(wcmd);
                                }

                            }
                        }
                    }

                    readerCfg.Close();
                    if (_updateIdFw != string.Empty)
                    {
                        _updateIdFw = UserInterface.ConverterId.ValAsString + ";" + DeviceMeasures.FwVersion.ValAsString + "." + DeviceMeasures.FwRevision.ValAsString + ";" + _updateIdFw;
                    }
                    // Once the commands are queued, the backup is removed from the XML list and
                    // its file deleted, whether or not any value differed.
                    DeleteBackup(_updateBackup);
                }
                catch (Exception ex)
                {
                    readerCfg.Close();
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Rebuilds BackupFileList and BackupFileListFiltered from the SQLite store. FwUpdate
        /// records and records whose file is missing are skipped. The rest get their DateTime
        /// refreshed from the file and are all put in BackupFileList. With BackupFilterSelect on,
        /// every such record is also added to the filtered list and only IsEnabled tells them
        /// apart. With it off, only records matching the current converter id are added, and they
        /// are enabled.
        /// </summary>
        public void LoadBackupList()
        {
            List<CommonResources.BackupFile> backupList = SqLiteDataAccess.GetBackupList(null);

            // Both collections are cleared before the loop, so calling this again does not
            // duplicate entries.
            CommonResources.Instance.BackupFileList.Clear();
            CommonResources.Instance.BackupFileListFiltered.Clear();
            foreach (CommonResources.BackupFile _backup in backupList)
            {
                if (_backup.SaveMode == FileCfgManager.BackupFileModes.FwUpdate.ToString())
                    continue;
                if (!File.Exists(_backup.FileID))
                    continue;

                // The format gives day/month/year and then hours:minutes.seconds, with a dot
                // before the seconds. It replaces whatever time the store held.
                _backup.DateTime = File.GetLastWriteTime(_backup.FileID).ToString("dd/MM/yyyy HH:mm.ss");

                CommonResources.Instance.BackupFileList.Add(_backup);
                if (CommonResources.Instance.BackupFilterSelect)
                {
                    // Enable rules with the filter on: a different running key disables the entry.
                    // Otherwise ClonaConverter enables every entry, and without it the converter
                    // id must match, taken from the MC608 image in Modbus mode and from the UI
                    // variable otherwise.
                    if (_backup.RunningKey != DeviceParameters.RunningKey)
                        _backup.IsEnabled = false;
                    else 
                    {
                        if (CommonResources.Instance.ClonaConverter)
                            _backup.IsEnabled = true;
                        else if (Connection.ModbusRunning)
                        {
                            // Contains, not equality: a current id of "123" also enables a record
                            // whose ConverterID is "A1234".
                            if (_backup.ConverterID.Contains(Modbus.MC608.Instance.ConverterID.ValAsString))
                                _backup.IsEnabled = true;
                            else
                                _backup.IsEnabled = false;
                        }
                        else if (_backup.ConverterID.Contains(UserInterface.ConverterId.ValAsString))
                            _backup.IsEnabled = true;
                        else
                            _backup.IsEnabled = false;
                    }

                    CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                }
                else
                {
                    // With the filter off, non-matching records are left out of the filtered list
                    // instead of being shown disabled.
                    if (Connection.ModbusRunning)
                    {
                        if (_backup.ConverterID.Contains(Modbus.MC608.Instance.ConverterID.ValAsString))
                        {
                            CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                            _backup.IsEnabled = true;
                        }
                    }
                    else
                    {
                        if (_backup.ConverterID.Contains(UserInterface.ConverterId.ValAsString))
                        {
                            CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                            _backup.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same filtering as LoadBackupList, but reads the records from the XML list
        /// file in the settings folder. A missing file returns at once and leaves both lists as
        /// they were. A file that fails to parse shows a message before the lists are cleared, so
        /// they also keep their old contents.
        /// </summary>
        public void LoadBackupFilesLis()
        {
            List<CommonResources.BackupFile> backupList = new List<CommonResources.BackupFile>();
            XmlSerializer deserializerBackup = new XmlSerializer(typeof(List<CommonResources.BackupFile>));
            try
            {
                string backupFile = CommonResources.Instance.SettingsFolder + CommonResources.Instance.BackupListFile;

                if (!File.Exists(backupFile))
                {
                    return;
                }

                TextReader readerBackup = new StreamReader(backupFile);
                try
                {
                    // Parsing comes before the two Clear calls, which is what keeps the old lists
                    // on a parse failure.
                    backupList = (List<CommonResources.BackupFile>)deserializerBackup.Deserialize(readerBackup);
                    CommonResources.Instance.BackupFileList.Clear();
                    CommonResources.Instance.BackupFileListFiltered.Clear();

                    foreach (CommonResources.BackupFile _backup in backupList)
                    {
                        if (_backup.SaveMode == FileCfgManager.BackupFileModes.FwUpdate.ToString())
                            continue;

                        if (!File.Exists(_backup.FileID))
                            continue;

                        _backup.DateTime = File.GetLastWriteTime(_backup.FileID).ToString("dd/MM/yyyy HH:mm.ss");

                        CommonResources.Instance.BackupFileList.Add(_backup);
                        if (CommonResources.Instance.BackupFilterSelect)
                        {
                            // Same enable rules as LoadBackupList, including the ClonaConverter
                            // override.
                            if (_backup.RunningKey != DeviceParameters.RunningKey)
                                _backup.IsEnabled = false;
                            else
                            {
                                if (CommonResources.Instance.ClonaConverter)
                                    _backup.IsEnabled = true;
                                else if (Connection.ModbusRunning)
                                {
                                    if (_backup.ConverterID.Contains(Modbus.MC608.Instance.ConverterID.ValAsString))
                                        _backup.IsEnabled = true;
                                    else
                                        _backup.IsEnabled = false;
                                }
                                else if (_backup.ConverterID.Contains(UserInterface.ConverterId.ValAsString))
                                    _backup.IsEnabled = true;
                                else
                                    _backup.IsEnabled = false;
                            }

                            CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                        }
                        else
                        {
                            if (Connection.ModbusRunning)
                            {
                                if (_backup.ConverterID.Contains(Modbus.MC608.Instance.ConverterID.ValAsString))
                                {
                                    CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                                    _backup.IsEnabled = true;
                                }
                            }
                            else
                            {
                                if (_backup.ConverterID.Contains(UserInterface.ConverterId.ValAsString))
                                {
                                    CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                                    _backup.IsEnabled = true;
                                }
                            }
                        }
                    }
                    readerBackup.Close();
                }
                catch (Exception ex)
                {
                    readerBackup.Close();
                    MessageBox.Show(CommonResources.Instance.SettingsFolder + " :\r\n" + ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonResources.Instance.SettingsFolder + " :\r\n" + ex.Message, "System Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }

        /// <summary>
        /// Reads a whole parameter file, header entry included, without touching any device
        /// variable. Any read or parse failure shows a message and returns null, so callers must
        /// handle null rather than an empty list.
        /// </summary>
        public List<ParameterInfo> LoadParametersInfoList(string filename)
        {
            List<ParameterInfo> parList = new List<ParameterInfo>();
            XmlSerializer deserializer = new XmlSerializer(typeof(List<ParameterInfo>));

            try
            {
                TextReader reader = new StreamReader(filename);
                try
                {
                    parList = (List<ParameterInfo>)deserializer.Deserialize(reader);
                    reader.Close();
                    return parList;
                }
                catch (Exception ex)
                {
                    reader.Close();
                    MessageBox.Show(ex.Message);
                    return (null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return (null);
            }
        }

        /// <summary>
        /// Turns a parameter file into device variables ready to write. Header entries (GroupName
        /// "FileXMLInfo") are skipped, and each other entry goes through AddParToList, which drops
        /// unknown names and empty values. A failure shows a message and returns null for the whole
        /// file, and this includes a conversion error on any single entry.
        /// </summary>
        public List<ITargetWritable> LoadParametersList(string filename)
        {
            List<ParameterInfo> parList = new List<ParameterInfo>();

            XmlSerializer deserializer = new XmlSerializer(typeof(List<ParameterInfo>));

            try
            {
                TextReader reader = new StreamReader(filename);
                try
                {
                    parList = (List<ParameterInfo>)deserializer.Deserialize(reader);
                    List<ITargetWritable> list = new List<ITargetWritable>();
                    foreach (ParameterInfo par in parList)
                    {
                        if (par.GroupName != "FileXMLInfo")
                        {
                            AddParToList(list, par);

                        }
                    }
                    reader.Close();
                    return (list);
                }
                catch (Exception ex)
                {
                    reader.Close();
                    MessageBox.Show(ex.Message);
                    return (null);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return (null);
            }
        }

        /// <summary>
        /// Resolves the stored name with DeviceParameters.GetVarEdit, casts to the concrete type
        /// that matches its DataType, parses ValAsString into it and appends that variable object
        /// to _list. Unknown names, empty values, a failed cast and data types not listed below add
        /// nothing. Parsing uses Convert, so out-of-range or malformed text throws to the caller:
        /// "300" for a UInt8 raises OverflowException.
        /// </summary>
        public void AddParToList(List<ITargetWritable> _list, ParameterInfo par)
        {
            ITargetWritable _par = DeviceParameters.GetVarEdit(par.Name);
            if (_par != null)
            {
                switch (_par.DataType)
                {
                    // Enum values are stored as option text and converted back to an option index.
                    // Unmatched text keeps the variable's current value, and the variable is still
                    // added.
                    case TargetDataType.Enum:
                        Parameters.TypeEnum _enumPar = _par as Parameters.TypeEnum;
                        if (_enumPar != null && par.ValAsString != "")
                        {
                            _enumPar.Value = EnumTechUnitConverter(_enumPar, par.ValAsString);
                            _list.Add(_enumPar);
                        }
                        break;
                    case TargetDataType.UInt8:
                        Parameters.TypeByte _bPar = _par as Parameters.TypeByte;
                        if (_bPar != null && par.ValAsString != "")
                        {
                            _bPar.Value = Convert.ToByte(par.ValAsString);
                            _list.Add(_bPar);
                        }
                        break;
                    case TargetDataType.UInt16:
                        Parameters.TypeUint16 _u16par = _par as Parameters.TypeUint16;
                        if (_u16par != null && par.ValAsString != "")
                        {
                            _u16par.Value = Convert.ToUInt16(par.ValAsString);
                            _list.Add(_u16par);
                        }
                        break;
                    case TargetDataType.Float:
                        Parameters.TypeFloat _fpar = _par as Parameters.TypeFloat;
                        if (_fpar != null && par.ValAsString != "")
                        {
                            _fpar.Value = Convert.ToSingle(par.ValAsString);
                            _list.Add(_fpar);
                        }
                        break;
                    case TargetDataType.Double:
                        Parameters.TypeDouble _dpar = _par as Parameters.TypeDouble;
                        if (_dpar != null && par.ValAsString != "")
                        {
                            _dpar.Value = Convert.ToDouble(par.ValAsString);
                            _list.Add(_dpar);
                        }
                        break;
                    case TargetDataType.Int16:
                        Parameters.TypeInt16 _i16par = _par as Parameters.TypeInt16;
                        if (_i16par != null && par.ValAsString != "")
                        {
                            _i16par.Value = Convert.ToInt16(par.ValAsString);
                            _list.Add(_i16par);
                        }
                        break;
                    // Strings are assigned as stored. The empty-string check still applies, so a
                    // stored empty string is not added.
                    case TargetDataType.String:
                        Parameters.TypeString _string = _par as Parameters.TypeString;
                        if (_string != null && par.ValAsString != "")
                        {
                            _string.Value = par.ValAsString;
                            _list.Add(_string);
                        }
                        break;
                    case TargetDataType.UInt32:
                        Parameters.TypeUint32 _u32par = _par as Parameters.TypeUint32;
                        if (_u32par != null && par.ValAsString != "")
                        {
                            _u32par.Value = Convert.ToUInt32(par.ValAsString);
                            _list.Add(_u32par);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Single-record form of AddParToList: the same lookup, cast and parsing, but the variable
        /// is returned instead of appended. It returns null for an unknown name, an empty value, a
        /// failed cast or an unhandled data type. Conversion errors propagate.
        /// </summary>
        public ITargetWritable GetTargetParameter(ParameterInfo par)
        {
            ITargetWritable _par = DeviceParameters.GetVarEdit(par.Name);
            if (_par != null)
            {
                switch (_par.DataType)
                {
                    case TargetDataType.Enum:
                        Parameters.TypeEnum _enumPar = _par as Parameters.TypeEnum;
                        if (_enumPar != null && par.ValAsString != "")
                        {
                            _enumPar.Value = EnumTechUnitConverter(_enumPar, par.ValAsString);
                            return (_enumPar);
                        }
                        break;
                    case TargetDataType.UInt8:
                        Parameters.TypeByte _bPar = _par as Parameters.TypeByte;
                        if (_bPar != null && par.ValAsString != "")
                        {
                            _bPar.Value = Convert.ToByte(par.ValAsString);
                            return (_bPar);
                        }
                        break;
                    case TargetDataType.UInt16:
                        Parameters.TypeUint16 _u16par = _par as Parameters.TypeUint16;
                        if (_u16par != null && par.ValAsString != "")
                        {
                            _u16par.Value = Convert.ToUInt16(par.ValAsString);
                            return (_u16par);
                        }
                        break;
                    case TargetDataType.Float:
                        Parameters.TypeFloat _fpar = _par as Parameters.TypeFloat;
                        if (_fpar != null && par.ValAsString != "")
                        {
                            _fpar.Value = Convert.ToSingle(par.ValAsString);
                            return (_fpar);
                        }
                        break;
                    case TargetDataType.Double:
                        Parameters.TypeDouble _dpar = _par as Parameters.TypeDouble;
                        if (_dpar != null && par.ValAsString != "")
                        {
                            _dpar.Value = Convert.ToDouble(par.ValAsString);
                            return (_dpar);
                        }
                        break;
                    case TargetDataType.Int16:
                        Parameters.TypeInt16 _i16par = _par as Parameters.TypeInt16;
                        if (_i16par != null && par.ValAsString != "")
                        {
                            _i16par.Value = Convert.ToInt16(par.ValAsString);
                            return (_i16par);
                        }
                        break;
                    case TargetDataType.String:
                        Parameters.TypeString _string = _par as Parameters.TypeString;
                        if (_string != null && par.ValAsString != "")
                        {
                            _string.Value = par.ValAsString;
                            return (_string);
                        }
                        break;
                    case TargetDataType.UInt32:
                        Parameters.TypeUint32 _u32par = _par as Parameters.TypeUint32;
                        if (_u32par != null && par.ValAsString != "")
                        {
                            _u32par.Value = Convert.ToUInt32(par.ValAsString);
                            return (_u32par);
                        }
                        break;
                    default:
                        return (null);
                }
            }
            return (null);
        }

        /// <summary>
        /// Builds the text of a WriteEEPROM frame for one parameter without sending it. The target
        /// is par.Info itself, whose Value is set from the view's ValAsString before the frame is
        /// built. An empty view value, a failed cast, an unhandled data type or a null Info gives
        /// null.
        /// </summary>
        public string GetWriteCommandFrame(ParameterView par)
        {
            ITargetWritable _par = par.Info;
            // Created without a port handler, unlike the commands queued in CheckOptionsEnabled;
            // only GetCommandFrame is used here.
            WriteEEPROM wcmd = new WriteEEPROM();
            String frame=null;

            if (_par != null)
            {
                switch (_par.DataType)
                {
                    case TargetDataType.Enum:
                        Parameters.TypeEnum _enumPar = _par as Parameters.TypeEnum;
                        if (_enumPar != null && par.ValAsString != "")
                        {
                            _enumPar.Value = EnumTechUnitConverter(_enumPar, par.ValAsString);
                            wcmd.Variable = _enumPar;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    case TargetDataType.UInt8:
                        Parameters.TypeByte _bPar = _par as Parameters.TypeByte;
                        if (_bPar != null && par.ValAsString != "")
                        {
                            _bPar.Value = Convert.ToByte(par.ValAsString);
                            wcmd.Variable = _bPar;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    case TargetDataType.UInt16:
                        Parameters.TypeUint16 _u16par = _par as Parameters.TypeUint16;
                        if (_u16par != null && par.ValAsString != "")
                        {
                            _u16par.Value = Convert.ToUInt16(par.ValAsString);
                            wcmd.Variable = _u16par;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    case TargetDataType.Float:
                        Parameters.TypeFloat _fpar = _par as Parameters.TypeFloat;
                        if (_fpar != null && par.ValAsString != "")
                        {
                            _fpar.Value = Convert.ToSingle(par.ValAsString);
                            wcmd.Variable = _fpar;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    case TargetDataType.Double:
                        Parameters.TypeDouble _dpar = _par as Parameters.TypeDouble;
                        if (_dpar != null && par.ValAsString != "")
                        {
                            _dpar.Value = Convert.ToDouble(par.ValAsString);
                            wcmd.Variable = _dpar;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    case TargetDataType.Int16:
                        Parameters.TypeInt16 _i16par = _par as Parameters.TypeInt16;
                        if (_i16par != null && par.ValAsString != "")
                        {
                            _i16par.Value = Convert.ToInt16(par.ValAsString);
                            wcmd.Variable = _i16par;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    case TargetDataType.String:
                        Parameters.TypeString _string = _par as Parameters.TypeString;
                        if (_string != null && par.ValAsString != "")
                        {
                            _string.Value = par.ValAsString;
                            wcmd.Variable = _string;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    case TargetDataType.UInt32:
                        Parameters.TypeUint32 _u32par = _par as Parameters.TypeUint32;
                        if (_u32par != null && par.ValAsString != "")
                        {
                            _u32par.Value = Convert.ToUInt32(par.ValAsString);
                            wcmd.Variable = _u32par;
                            frame = wcmd.GetCommandFrame().getFrameStr();
                        }
                        break;
                    default:
                        return (null);
                }
                return frame;
            }
            return (null);
        }

        /// <summary>
        /// Builds the text of a ReadEEPROM frame for par.Info whatever its data type, since no
        /// value is parsed for a read. A null Info gives null.
        /// </summary>
        public string GetReadCommandFrame(ParameterView par)
        {
            ITargetVariable _par = par.Info;
            ReadEEPROM wcmd = new ReadEEPROM();
            String frame=null;

            if (_par != null)
            {
                wcmd.Variable = _par;
                frame = wcmd.GetCommandFrame().getFrameStr();
            }
            return frame;
        }


        /// <summary>
        /// Reverse lookup from option text to option index. It sets the variable to each index in
        /// turn, reads back its ValAsString and compares that with the stored text using exact,
        /// case-sensitive equality. On a match, the original value is restored and the index
        /// returned. With two options reading "Off" and "On", the text "On" fails at 0 and matches
        /// at 1, so 1 is returned. An index whose setter or getter throws is skipped.
        /// </summary>
        public byte EnumTechUnitConverter(WritableEnumTargetVariable _enumPar, string ValAsString)
        {
            byte value = _enumPar.Value;
            int s = _enumPar.Options.Count;
            for (int forTmp = 0; forTmp <= s; forTmp++)
            {
                try
                {
                    _enumPar.Value = (byte)forTmp;
                    if (_enumPar.ValAsString.Equals(ValAsString))
                    {
                        // The variable is put back before returning, so the lookup leaves it
                        // unchanged; callers assign the returned index themselves.
                        _enumPar.Value = value;
                        return ((byte)forTmp);
                    }
                }
                catch { }
            }
            // No option matched. The variable's earlier value is put back and returned, so callers
            // see no change.
            _enumPar.Value = value;
            return value;
        }

        /// <summary>
        /// Updates the XML list file after adding or removing one record. A record without
        /// ConverterID returns false and changes nothing. The change is applied to BackupFileList,
        /// and the whole collection is written to the list file, or the file is deleted when the
        /// collection is empty. BackupFileListFiltered is then rebuilt. Returns true unless an
        /// exception reaches one of the two handlers.
        /// </summary>
        public bool UpdateBackupFilesList(CommonResources.BackupFile _newBackup, UpdateBackupMode _mode)
        {
            if (_newBackup.ConverterID == null)
                return false;

            List<CommonResources.BackupFile> backupList = new List<CommonResources.BackupFile>();

            try
            {
                string backupFile = CommonResources.Instance.SettingsFolder + CommonResources.Instance.BackupListFile;
                // An empty file is created when missing; it is overwritten or deleted a few steps
                // later.
                if (!File.Exists(backupFile))
                {
                    using (FileStream fs = File.Create(backupFile))
                    {
                        fs.Close();
                    }
                }

                try
                {
                    switch (_mode)
                    {
                        case UpdateBackupMode.Add:
                            CommonResources.Instance.BackupFileList.Add(_newBackup);
                            break;
                        case UpdateBackupMode.Remove:
                            // Removal is skipped when the collection is empty; otherwise the
                            // collection's Remove decides which entry matches.
                            if (CommonResources.Instance.BackupFileList.Count > 0)
                                CommonResources.Instance.BackupFileList.Remove(_newBackup);
                            break;
                    }

                    if (CommonResources.Instance.BackupFileList.Count > 0)
                    {
                        XmlSerializer serializerBackup = new XmlSerializer(typeof(List<CommonResources.BackupFile>));
                        // The entries are copied into a List<BackupFile> because the serializer is
                        // built for that type, and StreamWriter replaces the previous file
                        // content. A serialization error is swallowed, and the method still
                        // returns true.
                        TextWriter writerBackup = new StreamWriter(backupFile);
                        foreach (CommonResources.BackupFile _backup in CommonResources.Instance.BackupFileList)
                        {
                            backupList.Add(_backup);
                        }
                        try
                        {
                            serializerBackup.Serialize(writerBackup, backupList);
                        }
                        catch { }
                        writerBackup.Close();
                    }
                    else
                    {
                        // With no entries left the list file is removed; CheckBackupFilePresence
                        // recreates it the next time it runs.
                        File.Delete(backupFile);
                    }

                    CommonResources.Instance.BackupFileListFiltered.Clear();
                    foreach (CommonResources.BackupFile _backup in CommonResources.Instance.BackupFileList)
                    {
                        // Same enable rules as LoadBackupList, except that ClonaConverter is not
                        // consulted here.
                        if (CommonResources.Instance.BackupFilterSelect)
                        {
                            if (_backup.RunningKey != DeviceParameters.RunningKey)
                                _backup.IsEnabled = false;
                            else
                            {
                                if (Connection.ModbusRunning)
                                {
                                    if (_backup.ConverterID.Contains(Modbus.MC608.Instance.ConverterID.ValAsString))
                                        _backup.IsEnabled = true;
                                    else
                                        _backup.IsEnabled = false;
                                }
                                else if (_backup.ConverterID.Contains(UserInterface.ConverterId.ValAsString))
                                    _backup.IsEnabled = true;
                                else
                                    _backup.IsEnabled = false;
                            }

                            CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                        }
                        else
                        {
                            if (Connection.ModbusRunning)
                            {
                                if (_backup.ConverterID.Contains(Modbus.MC608.Instance.ConverterID.ValAsString))
                                {
                                    CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                                    _backup.IsEnabled = true;
                                }
                            }
                            else
                            {
                                if (_backup.ConverterID != null)
                                {
                                    if (_backup.ConverterID.Contains(UserInterface.ConverterId.ValAsString))
                                    {
                                        CommonResources.Instance.BackupFileListFiltered.Add(_backup);
                                        _backup.IsEnabled = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Names a new backup in the backup folder as &lt;converter
        /// id&gt;_&lt;day&gt;-&lt;month&gt;-&lt;two-digit year&gt;-&lt;hour&gt;-&lt;minute&gt; plus
        /// a suffix for the mode, then writes it through WriteBackupFile. Names resolve to the
        /// minute, so two saves of the same mode within one minute share a path and the second
        /// overwrites the first. Imported has no case, so its name gets no suffix or extension.
        /// </summary>
        public CommonResources.BackupFile SaveBackupFile(bool _messageOut, BackupFileModes _mode)
        {
            // Connection.ModbusRunning chooses where the converter id is read from, matching the
            // choice WriteBackupFile makes.
            if (Connection.ModbusRunning)
                BackupFileName = CommonResources.Instance.BackupFolder + @"\" + Modbus.MC608.Instance.ConverterID.ValAsString + "_" + DateTime.Now.ToString("dd-MM-yy-HH-mm");
            else
                BackupFileName = CommonResources.Instance.BackupFolder + @"\" + UserInterface.ConverterId.ValAsString + "_" + DateTime.Now.ToString("dd-MM-yy-HH-mm");

            switch (_mode)
            {
                case BackupFileModes.Auto:
                    {
                        BackupFileName += "_auto.bkp";
                        break;
                    }
                case BackupFileModes.User:
                    {
                        BackupFileName += "_user.bkp";
                        break;
                    }
                case BackupFileModes.FwUpdate:
                    {
                        BackupFileName += "_fwupdate.bkp";
                        break;
                    }
                case BackupFileModes.Compare:
                    {
                        BackupFileName += "_cmp.bkp";
                        break;
                    }
            }
            return WriteBackupFile(BackupFileName, _messageOut,_mode);
        }
        /// <summary>
        /// Writes the backup file and returns its record. In Modbus mode, the protocol's register
        /// backup is stamped with the converter and sensor ids and serialized as
        /// Protocol.ModbusBackup. Otherwise a header entry and every parameter accepted by
        /// SetSaveParBackup are serialized as List&lt;ParameterInfo&gt;. Except in Compare mode,
        /// the record goes into the SQLite store, with a status message for Auto and User saves.
        /// LoadBackupList runs at the end in every mode.
        /// </summary>
        private CommonResources.BackupFile WriteBackupFile(string _file, bool _messageOut, BackupFileModes _mode)
        {
            CommonResources.BackupFile _backup = new CommonResources.BackupFile();

            if (Connection.ModbusRunning)
            {
                // The shared protocol backup object is stamped in place with the current ids
                // before it is serialized, so the ids remain on it after this call.
                ModbusProtocol.Backup.ConverterID = Modbus.MC608.Instance.ConverterID.ValAsString;
                ModbusProtocol.Backup.SensorID = Modbus.MC608.Instance.SensorId.ValAsString;
                XmlSerializer serializer = new XmlSerializer(typeof(Protocol.ModbusBackup));
                try
                {
                    TextWriter writer = new StreamWriter(_file);
                    serializer.Serialize(writer, ModbusProtocol.Backup);
                    writer.Close();
                }
                catch (Exception ex)
                {
                    // A write failure is reported but does not stop the method: the record is
                    // still built, stored and returned.
                    MessageBox.Show(ex.Message);
                }

                _backup.FileID = _file;
                // Read after writing, so the time reflects this save.
                _backup.DateTime = File.GetLastWriteTime(_file).ToString("dd/MM/yyyy HH:mm.ss");
                _backup.SaveMode = _mode.ToString();
                _backup.ConverterID = Modbus.MC608.Instance.ConverterID.ValAsString;
                _backup.SensorID = Modbus.MC608.Instance.SensorId.ValAsString;
                _backup.RunningKey = DeviceParameters.RunningKey;
                _backup.IsEnabled = true;

                // Compare backups skip the store and the status message; they are only written to
                // disk.
                if(_mode != BackupFileModes.Compare)
                {
                    SqLiteDataAccess.AddBackup(_backup);

                    switch (_mode)
                    {
                        case BackupFileModes.Auto:
                            {
                                UIElements.Instance.ShowSystemMSG(_backup.ConverterID + " Auto Backup Success");
                                break;
                            }
                        case BackupFileModes.User:
                            {
                                UIElements.Instance.ShowSystemMSG(_backup.ConverterID + " Backup Success");
                                break;
                            }
                    }
                }
            }
            else
            {
                ParameterInfo cfgPar = new ParameterInfo();
                ParList = new List<ParameterInfo>();

                _backup.FileID = _file;
                _backup.DateTime = File.GetLastWriteTime(_file).ToString("dd/MM/yyyy HH:mm.ss");
                _backup.SaveMode = _mode.ToString();
                _backup.ConverterID = UserInterface.ConverterId.ValAsString;
                _backup.SensorID = UserInterface.SensorId.ValAsString;
                _backup.RunningKey = DeviceParameters.RunningKey;
                _backup.IsEnabled = true;

                // Header entry that AddBackupFile reads back: Name becomes ConverterID,
                // Description becomes SensorID, and Index is matched against the running key
                // values.
                cfgPar.Name = _backup.ConverterID;
                cfgPar.Index = (int)_backup.RunningKey;
                cfgPar.Description = _backup.SensorID;
                cfgPar.ValAsString = _backup.DateTime;
                cfgPar.GroupName = "FileXMLInfo";
                ParList.Add(cfgPar);

                // Parameters rejected by CheckUnwritablePar come back with Name null and are left
                // out of the file.
                foreach (ParameterView par in CommResources.DeviceParametersView)
                {
                    ParameterInfo _parSave = SetSaveParBackup(par, "Backup");
                    if (_parSave.Name != null)
                        ParList.Add(_parSave);
                }
                XmlSerializer serializer = new XmlSerializer(typeof(List<ParameterInfo>));
                try
                {
                    TextWriter writer = new StreamWriter(_file);
                    serializer.Serialize(writer, ParList);
                    writer.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

                if (_mode != BackupFileModes.Compare)
                {
                    SqLiteDataAccess.AddBackup(_backup);
                    switch (_mode)
                    {
                        case BackupFileModes.Auto:
                            {
                                UIElements.Instance.ShowSystemMSG(_backup.ConverterID + " Auto Backup Success");
                                break;
                            }
                        case BackupFileModes.User:
                            {
                                UIElements.Instance.ShowSystemMSG(_backup.ConverterID + " Backup Success");
                                break;
                            }
                    }
                }
            }


            // Reloads both lists from the store so the new record shows up. Compare backups are
            // not stored, so they do not appear, and LoadBackupList filters FwUpdate ones out.
            LoadBackupList();

            return (_backup);
        }

        /// <summary>
        /// Writes the selected rows to a restore file named _filename in the backup folder. Only if
        /// that file was written does it open the upload window in Configuration mode.
        /// </summary>
        public void RestoreParamList(string _filename,ObservableCollection<CommonResources.BackupCompare> _restoreList, string _mode)
        {
            // A backslash separator is inserted here, unlike the plain concatenation used for the
            // list file paths.
            RestoreFileName = CommonResources.Instance.BackupFolder + "\\" + _filename;
            if(WriteRestoreFile(RestoreFileName,_restoreList,_mode))
            {
                UploadFileName = RestoreFileName;
                UploadMode = Tools.UploadFileViewModel.UploadModes.Configuration;
                StartUploadWindow();
            }
        }
        /// <summary>
        /// Builds a restore file: a "DEVICE_XML" header naming the running XML file, then one entry
        /// per row with Restore set. Each row's parameter is found by its exact description, and
        /// the entry carries the row's BackupValue. The file is written only when at least one
        /// entry follows the header, so ParList.Count must exceed 1. Three flagged rows with one
        /// rejected give a count of 3 and a file; no accepted rows give 1 and false.
        /// </summary>
        private bool WriteRestoreFile(string _file, ObservableCollection<CommonResources.BackupCompare> _restoreList, string _mode)
        {
            ParList = new List<ParameterInfo>();

            ParameterInfo cfgPar = new ParameterInfo();
            CommonResources.BackupFile _backup = new CommonResources.BackupFile();

            cfgPar.Name = "DEVICE_XML";
            cfgPar.Index = 0;
            cfgPar.Description = Path.GetFileName(DeviceParameters.RunningXmlFile);
            cfgPar.GroupName = "FileXMLInfo";
            ParList.Add(cfgPar);

            foreach (CommonResources.BackupCompare _par in _restoreList)
            {
                if (_par.Restore)
                {
                    // GetParameterFromDescription can return null. SetRestorePar then returns an
                    // empty record, which the Name check drops.
                    ParameterView par = GetParameterFromDescription(_par.Description);
                    ParameterInfo _parSave = SetRestorePar(_par.BackupValue, par, "Restore");

                    if (_parSave.Name != null)
                        ParList.Add(_parSave);
                }
            }
            if (ParList.Count > 1)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<ParameterInfo>));
                try
                {
                    TextWriter writer = new StreamWriter(_file);
                    serializer.Serialize(writer, ParList);
                    writer.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first parameter view with this Index, ignoring views whose Description is
        /// null; returns null when none matches.
        /// </summary>
        public ParameterView GetParameterFromIndex(int _index)
        {
            foreach (ParameterView par in CommonResources.Instance.DeviceParametersView)
            {
                if (par.Description != null)
                    if (par.Index == _index)
                    {
                        return (par);
                    }
            }
            return null;
        }
        public ParameterView GetParameterFromName(string _name)
        {
            foreach (ParameterView par in CommonResources.Instance.DeviceParametersView)
            {
                // Contains plus equal length amounts to exact matching: "EE_AB" contains "EE_A",
                // but its length of 5 differs from 4, so it is rejected.
                if (par.Description != null)
                    if (par.Name.Contains(_name) && par.Name.Length == _name.Length)
                    {
                        return (par);
                    }
            }
            return null;
        }
        /// <summary>
        /// Exact-description lookup built the same way as GetParameterFromName. If two views share
        /// a description, the first in DeviceParametersView is returned.
        /// </summary>
        public ParameterView GetParameterFromDescription(string _description)
        {
            foreach (ParameterView par in CommonResources.Instance.DeviceParametersView)
            {
                if (par.Description != null)
                    if (par.Description.Contains(_description) && par.Description.Length == _description.Length)
                    {
                        return (par);
                    }
            }
            return null;
        }
        /// <summary>
        /// Builds the list of writable variables for the rows marked Restore, using each row's
        /// CurrentValue rather than its BackupValue. It reuses ParList, so WriteBackupFile or
        /// WriteRestoreFile must have created it. Entries go through SetRestorePar and
        /// AddParToList, with the same skipping rules. With no accepted rows, the previous
        /// ListaToUpload is returned.
        /// </summary>
        public List<ITargetWritable> GetListToUpload(ObservableCollection<CommonResources.BackupCompare> _restoreList)
        {
            ParList.Clear();
            foreach (CommonResources.BackupCompare _par in _restoreList)
            {
                if (_par.Restore)
                {
                    ParameterView par = GetParameterFromDescription(_par.Description);
                    ParameterInfo _parSave = SetRestorePar(_par.CurrentValue, par, "Restore");

                    if (_parSave.Name != null)
                        ParList.Add(_parSave);
                }
            }


            if (ParList.Count != 0)
            {
                ListaToUpload = new List<ITargetWritable>();
                foreach (ParameterInfo par in ParList)
                {
                    
                    AddParToList(ListaToUpload,par);
                }
            }
            return ListaToUpload;
        }


        /// <summary>
        /// Does nothing without a selected backup. In Modbus mode the registers are restored
        /// directly from the file; otherwise the file is passed to the upload window in Backup
        /// mode.
        /// </summary>
        public void OpenBackupFile()
        {
            if (CommonResources.Instance.BackupSelected != null)
            {
                if(Connection.ModbusRunning)
                {
                    RestoreBackupMC608(CommonResources.Instance.BackupSelected.FileID);
                    return;
                }
                UploadFileName = CommonResources.Instance.BackupSelected.FileID;
                UploadMode = Tools.UploadFileViewModel.UploadModes.Backup;
                StartUploadWindow();
            }
        }
        /// <summary>
        /// Reads a Protocol.ModbusBackup file, copies its registers into the MC608 register image,
        /// then starts the status bar, which requests the transfer. A parse failure shows an error
        /// box before any register is changed.
        /// </summary>
        private void RestoreBackupMC608(string _file)
        {
            Protocol.ModbusBackup modbusBackup;

            TextReader reader = new StreamReader(_file);
            XmlSerializer deserializer = new XmlSerializer(typeof(Protocol.ModbusBackup));
            try
            {
                modbusBackup = (Protocol.ModbusBackup)deserializer.Deserialize(reader);
                reader.Close();
                // Copies indices from FirstReg up to but not including LastReg into the image at
                // first index 3: FirstReg 10 and LastReg 13 copy indices 10, 11 and 12.
                for(int i= modbusBackup.FirstReg;i< modbusBackup.LastReg;i++)
                {
                    Modbus.MC608.Instance.Registers[3, i] = modbusBackup.Registers[i];
                }
                // Registers are only changed in memory here; sending them is left to whatever acts
                // on the BackupRestore request.
                StartUploadingShow("Restoring backup...");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Restore Backup", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Shows the upload bar with the message in the skin's brand colour and, 2000 ms later,
        /// sets UpdateParamsRequest to BackupRestore. Being async void, it returns to the caller at
        /// the await. The bar is cleared when the request later turns to Success or Fail.
        /// </summary>
        public async void StartUploadingShow(string _message)
        {
            UploadBarMessage = _message;
            UploadMessageBackground = new SolidColorBrush(Color.FromArgb(
                ActiveSkin.BrandMainColorAlfa, ActiveSkin.BrandMainColorRed, ActiveSkin.BrandMainColorGreen, ActiveSkin.BrandMainColorBlue));
            UploadBarVisibility = Visibility.Visible;
            await System.Threading.Tasks.Task.Delay(2000);
            // Setting the request last means the bar is visible for two seconds before the
            // connection sees BackupRestore.
            Connection.UpdateParamsRequest = ConnectionManager.UploadStatus.BackupRestore;
        }
        /// <summary>
        /// Collapsed until StartUploadingShow runs, and collapsed again 2000 ms after a success or
        /// failure is shown.
        /// </summary>
        private Visibility _uploadBarVisibility = Visibility.Collapsed;
        public Visibility UploadBarVisibility
        {
            get { return _uploadBarVisibility; }
            set
            {
                _uploadBarVisibility = value;
                OnPropertyChanged("UploadBarVisibility");
            }
        }

        private string _uploadBarMessage;
        public string UploadBarMessage
        {
            get { return _uploadBarMessage; }
            set
            {
                _uploadBarMessage = value;
                OnPropertyChanged("UploadBarMessage");
            }
        }

        private Brush _uploadMessageBackground;
        /// <summary>
        /// Notifies only when the reference changes. StartUploadingShow creates a new brush on each
        /// call, so that case always notifies, while assigning the same static brush twice does
        /// not.
        /// </summary>
        public Brush UploadMessageBackground
        {
            get { return _uploadMessageBackground; }
            set
            {
                if (value != _uploadMessageBackground)
                {
                    _uploadMessageBackground = value;
                    OnPropertyChanged("UploadMessageBackground");
                }
            }
        }

        /// <summary>
        /// Shows "Success" in green for 2000 ms, hides the bar and resets the request to None. None
        /// has no case in Connection_PropertyChanged, so the reset does not start another cycle.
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
        /// Failure counterpart of SuccessUploadingShow, showing "Fail" on red with the same timing
        /// and reset.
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
        /// Only UpdateParamsRequest changes matter, and only its Success and Fail values act;
        /// BackupRestore and None are ignored here.
        /// </summary>
        private void Connection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName== "UpdateParamsRequest")
            {
                switch (Connection.UpdateParamsRequest)
                {
                    case ConnectionManager.UploadStatus.Success:
                        {
                            SuccessUploadingShow();
                            break;
                        }
                    case ConnectionManager.UploadStatus.Fail:
                        {
                            FailUploadingShow();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Holds the upload window so that only one is open at a time.
        /// </summary>
        Window UploadWin;

        /// <summary>
        /// Opens a new UploadFile window with the current UploadFileName, UploadMode and
        /// ClonaConverter setting when none exists or the previous one is no longer loaded. While
        /// an earlier window is still loaded the call does nothing, so new file and mode values do
        /// not reach it.
        /// </summary>
        void StartUploadWindow()
        {
            if (UploadWin == null)
            {
                UploadWin = new CyvaLio.Tools.UploadFile(UploadFileName, UploadMode, CommResources.ClonaConverter);
                UploadWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                UploadWin.Show();
            }
            else
            {
                if (!UploadWin.IsLoaded)
                {
                    UploadWin = new CyvaLio.Tools.UploadFile(UploadFileName, UploadMode, CommResources.ClonaConverter);
                    UploadWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    UploadWin.Show();
                }
            }
        }

        /// <summary>
        /// Deletes a backup tracked in the SQLite store. The record is removed and the lists
        /// reloaded before the file is deleted, so a failed delete leaves the file on disk with no
        /// record. When the filtered list ends up empty, the restore, export, delete and compare
        /// buttons are disabled.
        /// </summary>
        public void DeleteBackupFile(CommonResources.BackupFile _backupToDelete)
        {
            SqLiteDataAccess.Instance.RemoveBackup(_backupToDelete);
            LoadBackupList();
            try
            {
                File.Delete(_backupToDelete.FileID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            if (CommonResources.Instance.BackupFileListFiltered.Count == 0)
            {
                CommResources.RestoreBtnIsEnabled = false;
                CommResources.ExportBtnIsEnabled = false;
                CommResources.DeleteBtnIsEnabled = false;
                CommResources.CompareBtnIsEnabled = false;
            }
        }

        /// <summary>
        /// XML-list variant. The record is removed through UpdateBackupFilesList, and the file is
        /// deleted only when that call returns true. A record without ConverterID therefore leaves
        /// both the list entry and the file in place.
        /// </summary>
        public void DeleteBackup(CommonResources.BackupFile _fileToDelete)
        {
            string file = _fileToDelete.FileID;
            if (UpdateBackupFilesList(_fileToDelete, FileCfgManager.UpdateBackupMode.Remove))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                if (CommonResources.Instance.BackupFileListFiltered.Count == 0)
                {
                    CommResources.RestoreBtnIsEnabled = false;
                    CommResources.ExportBtnIsEnabled = false;
                    CommResources.DeleteBtnIsEnabled = false;
                    CommResources.CompareBtnIsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Copies the selected backup to a path chosen in a save dialog, suggesting its current
        /// file name. BackupSelected must be set, since its FileID is read before the dialog opens.
        /// The dialog prompts about overwriting, so the copy itself is allowed to overwrite.
        /// </summary>
        public void ExportBackup()
        {
            Microsoft.Win32.SaveFileDialog fSave = new Microsoft.Win32.SaveFileDialog();

            fSave.OverwritePrompt = true;
            fSave.DefaultExt = ".bkp";
            fSave.FileName = Path.GetFileName(CommonResources.Instance.BackupSelected.FileID);
            fSave.Filter = "Backup file (*.bkp)|*.bkp|All files (*.*)|*.*";
            if (fSave.ShowDialog() == true)
            {
                File.Copy(CommonResources.Instance.BackupSelected.FileID, fSave.FileName, true);
                UIElements.Instance.ShowSystemMSG("Backup Exported");
            }
        }

        /// <summary>
        /// Copies a backup picked by the user into the backup folder under the same file name and
        /// registers it as Imported through AddBackupFile. An existing file of that name is
        /// overwritten only after the user answers Yes; answering No ends the import.
        /// </summary>
        public void ImportBackup()
        {
            OpenFileDialog fOpen = new OpenFileDialog();

            fOpen.InitialDirectory = CommResources.BackupFolder;
            fOpen.DefaultExt = ".bkp";
            fOpen.Filter = "Backup file (*.bkp)|*.bkp|All files (*.*)|*.*";

            if (fOpen.ShowDialog() == true)
            {
                string BackupFileName = CommonResources.Instance.BackupFolder + @"\" + Path.GetFileName(fOpen.FileName);
                bool overwriteFlag = false;
                if (File.Exists(BackupFileName))
                {
                    if (MessageBox.Show("File " + Path.GetFileName(BackupFileName) + "alreaty exist.\r\n Overwrite?",
                        "BackupFileName Import", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        overwriteFlag = true;
                    }
                    else
                        return;
                }
                // When the picked path already contains the destination path, for example a file
                // chosen from the backup folder itself, the copy is skipped and the file is
                // registered where it is.
                if (!fOpen.FileName.Contains(BackupFileName))
                    File.Copy(fOpen.FileName, BackupFileName, overwriteFlag);

                AddBackupFile(BackupFileName, BackupFileModes.Imported, true);
            }
        }

        /// <summary>
        /// Parses a .bkp file into a BackupFile record, trying the Modbus format first and falling
        /// back to List&lt;ParameterInfo&gt;. Modbus files take their ids from the file and get
        /// RunningKey Modbus; parameter files take their ids from the "FileXMLInfo" header. If
        /// _updateBackupFile is set, the record is added to the SQLite store and the lists are
        /// reloaded when that succeeds. A file matching neither format prompts the user to delete
        /// it and returns null.
        /// </summary>
        private CommonResources.BackupFile AddBackupFile(string filename, BackupFileModes _mode, bool _updateBackupFile)
        {
            List<ParameterInfo> parList = new List<ParameterInfo>();
            Protocol.ModbusBackup modbusBackup = new Protocol.ModbusBackup();

            XmlSerializer mbDeserializer = new XmlSerializer(typeof(Protocol.ModbusBackup));
            XmlSerializer deserializer = new XmlSerializer(typeof(List<ParameterInfo>));
            try
            {
                TextReader reader;

                CommonResources.BackupFile _importedBackup = new CommonResources.BackupFile();
                bool mbFile = false;
                reader = new StreamReader(filename);
                try
                {
                    // XmlSerializer rejects a file whose root element is not the expected type, so
                    // parameter files fail here and are re-read below with a fresh reader.
                    modbusBackup = (Protocol.ModbusBackup)mbDeserializer.Deserialize(reader);
                    mbFile = true;
                    reader.Close();
                }
                catch
                {
                    reader.Close();
                }

                if (!mbFile)
                {
                    reader = new StreamReader(filename);
                    try
                    {
                        parList = (List<ParameterInfo>)deserializer.Deserialize(reader);
                    }
                    catch (Exception ex)
                    {
                        reader.Close();
                        if (MessageBox.Show(Path.GetFileName(filename) + ":\n\r" + ex.Message + "\n\rDelete the file?",
                            "Error Backup File", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                        {
                            File.Delete(filename);
                        }
                        return null;
                    }
                }
                try
                {
                    if (mbFile)
                    {
                        // Uses the file's creation time; LoadBackupList later replaces it with the
                        // last write time.
                        DateTime dtFile = File.GetCreationTime(filename);

                        _importedBackup.FileID = filename;
                        _importedBackup.DateTime = dtFile.ToString("dd/MM/yyyy HH:mm.ss");
                        _importedBackup.SaveMode = _mode.ToString();
                        _importedBackup.ConverterID = modbusBackup.ConverterID;
                        _importedBackup.SensorID = modbusBackup.SensorID;
                        _importedBackup.RunningKey = Parameters.RunningKeys.Modbus;
                        _importedBackup.IsEnabled = true;
                        if(_updateBackupFile)
                        {
                            if(SqLiteDataAccess.AddBackup(_importedBackup))
                            {
                                LoadBackupList();
                            }
                        }

                        return (_importedBackup);
                    }
                    else
                    {
                        if(parList.Count>0)
                        {
                            DateTime dtFile;

                            // If several header entries exist, the last one wins. With none, the
                            // record keeps default values, including a null ConverterID, which
                            // UpdateBackupFilesList refuses.
                            foreach (ParameterInfo par in parList)
                            {
                                if (par.GroupName == "FileXMLInfo")
                                {
                                    dtFile = File.GetCreationTime(filename);

                                    _importedBackup.FileID = filename;
                                    _importedBackup.DateTime = dtFile.ToString("dd/MM/yyyy HH:mm.ss");
                                    _importedBackup.SaveMode = _mode.ToString();
                                    _importedBackup.ConverterID = par.Name;
                                    _importedBackup.SensorID = par.Description;

                                    // Only the User, Service and Factory values of Index are
                                    // mapped; any other value leaves RunningKey at its default.
                                    switch (par.Index)
                                    {
                                        case (int)Parameters.RunningKeys.User:
                                            _importedBackup.RunningKey = Parameters.RunningKeys.User;
                                            break;
                                        case (int)Parameters.RunningKeys.Service:
                                            _importedBackup.RunningKey = Parameters.RunningKeys.Service;
                                            break;
                                        case (int)Parameters.RunningKeys.Factory:
                                            _importedBackup.RunningKey = Parameters.RunningKeys.Factory;
                                            break;
                                    }
                                    _importedBackup.IsEnabled = true;

                                }
                            }
                        }
                        else
                        {
                            // An empty parameter list is returned as a record but not stored.
                            _updateBackupFile = false;
                        }
                        // Closes the reader that the list branch opened; the Modbus branch closed
                        // its own reader earlier.
                        reader.Close();
                        if (_updateBackupFile)
                        {
                            if (SqLiteDataAccess.AddBackup(_importedBackup))
                            {
                                LoadBackupList();
                            }
                        }
                        return (_importedBackup);
                    }

                }
                catch (Exception ex)
                {
                    reader.Close();
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }


        }
        private void BuildBackupList()
        {
            SaveParamsList = new List<SaveParam>();
            SaveParam _par = new SaveParam();

            _par.Name = "DEVICE_XML";
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = "MC608_Cfg";
            _par.Address = 0;
            _par.AddressEnd = 0;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.FlowUnit.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.FlowUnit.ValAsString;
            _par.Address = MC608_Device.FlowUnit.Info.address;
            _par.AddressEnd = MC608_Device.FlowUnit.Info.address_end;
            SaveParamsList.Add(_par);


            _par = new SaveParam();
            _par.Name = MC608_Device.FlowTimebase.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.FlowTimebase.ValAsString;
            _par.Address = MC608_Device.FlowTimebase.Info.address;
            _par.AddressEnd = MC608_Device.FlowTimebase.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.ACCUnit.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.ACCUnit.ValAsString;
            _par.Address = MC608_Device.ACCUnit.Info.address;
            _par.AddressEnd = MC608_Device.ACCUnit.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.PulseLength.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.PulseLength.ValAsString;
            _par.Address = MC608_Device.PulseLength.Info.address;
            _par.AddressEnd = MC608_Device.PulseLength.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.PulseOutputTechUnit.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.PulseOutputTechUnit.ValAsString;
            _par.Address = MC608_Device.PulseOutputTechUnit.Info.address;
            _par.AddressEnd = MC608_Device.PulseOutputTechUnit.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.FSFrequencyOut.Name;
            _par.Type = MBRegType.MB_FloatParam;
            _par.ValAsString = MC608_Device.FSFrequencyOut.ValAsString;
            _par.Address = MC608_Device.FSFrequencyOut.Info.address;
            _par.AddressEnd = MC608_Device.FSFrequencyOut.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.ProgInConfig.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.ProgInConfig.ValAsString;
            _par.Address = MC608_Device.ProgInConfig.Info.address;
            _par.AddressEnd = MC608_Device.ProgInConfig.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.ProgOutConfig.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.ProgOutConfig.ValAsString;
            _par.Address = MC608_Device.ProgOutConfig.Info.address;
            _par.AddressEnd = MC608_Device.ProgOutConfig.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.BatchingVolumeSet.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.BatchingVolumeSet.ValAsString;
            _par.Address = MC608_Device.BatchingVolumeSet.Info.address;
            _par.AddressEnd = MC608_Device.BatchingVolumeSet.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.DisplayLcdContrast.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.DisplayLcdContrast.ValAsString;
            _par.Address = MC608_Device.DisplayLcdContrast.Info.address;
            _par.AddressEnd = MC608_Device.DisplayLcdContrast.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.DisplayLcdBacklight.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.DisplayLcdBacklight.ValAsString;
            _par.Address = MC608_Device.DisplayLcdBacklight.Info.address;
            _par.AddressEnd = MC608_Device.DisplayLcdBacklight.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.DisplayLcdBacklightTimeout.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.DisplayLcdBacklightTimeout.ValAsString;
            _par.Address = MC608_Device.DisplayLcdBacklightTimeout.Info.address;
            _par.AddressEnd = MC608_Device.DisplayLcdBacklightTimeout.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.DisplayLanguage.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.DisplayLanguage.ValAsString;
            _par.Address = MC608_Device.DisplayLanguage.Info.address;
            _par.AddressEnd = MC608_Device.DisplayLanguage.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.DeviceAutoPowerOff.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.DeviceAutoPowerOff.ValAsString;
            _par.Address = MC608_Device.DeviceAutoPowerOff.Info.address;
            _par.AddressEnd = MC608_Device.DeviceAutoPowerOff.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.AlarmsMinFlow.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.AlarmsMinFlow.ValAsString;
            _par.Address = MC608_Device.AlarmsMinFlow.Info.address;
            _par.AddressEnd = MC608_Device.AlarmsMinFlow.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.AlarmsMaxFlow.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.AlarmsMaxFlow.ValAsString;
            _par.Address = MC608_Device.AlarmsMaxFlow.Info.address;
            _par.AddressEnd = MC608_Device.AlarmsMaxFlow.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.FilterPeakCut.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.FilterPeakCut.ValAsString;
            _par.Address = MC608_Device.FilterPeakCut.Info.address;
            _par.AddressEnd = MC608_Device.FilterPeakCut.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.FilterCutOff.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.FilterCutOff.ValAsString;
            _par.Address = MC608_Device.FilterCutOff.Info.address;
            _par.AddressEnd = MC608_Device.FilterCutOff.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.FilterBypass.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.FilterBypass.ValAsString;
            _par.Address = MC608_Device.FilterBypass.Info.address;
            _par.AddressEnd = MC608_Device.FilterBypass.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.FilterAverage.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.FilterAverage.ValAsString;
            _par.Address = MC608_Device.FilterAverage.Info.address;
            _par.AddressEnd = MC608_Device.FilterAverage.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.FilterDamping.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.FilterDamping.ValAsString;
            _par.Address = MC608_Device.FilterDamping.Info.address;
            _par.AddressEnd = MC608_Device.FilterDamping.Info.address_end;
            SaveParamsList.Add(_par);

            _par = new SaveParam();
            _par.Name = MC608_Device.DeviceLineFrequency.Name;
            _par.Type = MBRegType.MB_RegisterParam;
            _par.ValAsString = MC608_Device.DeviceLineFrequency.ValAsString;
            _par.Address = MC608_Device.DeviceLineFrequency.Info.address;
            _par.AddressEnd = MC608_Device.DeviceLineFrequency.Info.address_end;
            SaveParamsList.Add(_par);

        }


        public Modbus.MC608 MC608_Device => Modbus.MC608.Instance;

        /// <summary>
        /// Source of the brand colour channels used for the upload bar background.
        /// </summary>
        public SkinData ActiveSkin => SkinData.Instance;

    }
}
