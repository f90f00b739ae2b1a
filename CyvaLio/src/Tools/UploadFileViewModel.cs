/*
 * Loads a parameter list from an XML file, checks it against the connected device, and writes its
 * entries one at a time to the device's EEPROM. It has three modes: a configuration file, a
 * backup, or a licence file. The constructor loads and checks the file and sets the status texts.
 * The upload command either applies a temporary licence at once, or switches the connection to
 * one-shot mode and starts a one-second timer. Each tick sends one write for
 * ListaToUpload[UploadCounter], and the completion handler advances, retries or aborts before
 * restarting the timer. ListaToUpload, UploadCounter, TryCounter and ListaFailUpload are the state
 * these steps share.
 */
namespace CyvaLio.Tools
{
    using CyvaLio.Utility;
    using PelneTia;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using UniversalConnect;
    using UniversalConnect.Memory;
    using UniversalConnect.StdCommands;
    using WPFLocalizeExtension.Engine;
    using ParameterInfo = CyvaLio.Utility.FileCfgManager.ParameterInfo;
    
    /// <summary>
    /// Each instance serves one file. Every property setter raises its change notification only
    /// when the new value differs from the stored one, so setting the same value twice notifies
    /// once.
    /// </summary>
    public class UploadFileViewModel : ObservableObject
    {
        #region Filed

        /// <summary>
        /// Chooses which checks the constructor runs on the file and what UploadFile does when the
        /// command runs.
        /// </summary>
        public enum UploadModes
        {
            Configuration,
            Backup,
            Ecls
        }

        /// <summary>
        /// Bit flags tested against the flag word in the second entry of a licence file. Each set
        /// bit makes LoadLicenceFile read a fixed number of further entries, in a fixed order.
        /// TempLicence makes it skip every other bit.
        /// </summary>
        public enum EclsEnable
        {
            TempLicence = 0x40,
            Sensor = 0x20,
            Insertion = 0x10,
            BluetoothModbus = 0x08,
            GSM = 0x04,
            Board420mA = 0x02,
            Pressure = 0x01
        }

        /// <summary>
        /// Firmware version times 100 plus revision. For example, version 1 with revision 39 gives
        /// 139, which passes the "&gt; 138" renaming checks in LoadParametersFileInfo. It is 0 when
        /// either value is missing.
        /// </summary>
        private int _versioneFW;
        private System.Windows.Visibility _uploadProgressVisibility;
        private System.Windows.Visibility _actParamVisibility;
        private System.Windows.Visibility _actParamValVisibility;
        private string _buttonContent;
        private string _uploadFileName;
        
        private UploadModes _uploadMode;
        private string _fileToUploadName;
        private string _actParamName;
        private string _actParamValue;
        private string _uploadParamCount;
        private string _uploadInfo;
        private System.Windows.Visibility _uploadInfoVisibility;
        private int _uploadProgressValue;
        private int _uploadProgressMaximum;
        private bool _uploadBtnIsEnabled;
        private bool _clone;
        private string _probeType;
        private string _probeID;
        private CommonResources.TempLicenza _nuovaLicenza;
        private uint _modoLicenza;
        private string _chiaveLicenza;

        /// <summary>
        /// Created stopped by UploadTimerInit. Each tick is stopped after it sends, and
        /// Cmd_Completed restarts the timer, so only one write is pending and successive writes are
        /// at least one second apart.
        /// </summary>
        private DispatcherTimer UploadTimer;
        /// <summary>
        /// Index into ListaToUpload of the parameter being written. It also feeds the progress
        /// value, and it is set back to 0 when an upload finishes or aborts.
        /// </summary>
        private int UploadCounter;
        /// <summary>
        /// Counts retries of the current parameter when the device reports a non-success outcome
        /// without an error. It is reset at each upload start and after each success or skip.
        /// </summary>
        private int TryCounter;
        /// <summary>
        /// Built by LoadParametersFileInfo or LoadLicenceFile during construction. UploadFile and
        /// the tick handler read it later, so one of these loaders must have filled it first.
        /// </summary>
        private List<ITargetWritable> ListaToUpload;
        /// <summary>
        /// Parameters that still failed after all retries. A new list is made at each upload start,
        /// and a non-empty list at the end is written to the error log.
        /// </summary>
        private List<ITargetWritable> ListaFailUpload;
        private ICommand _uploadFileCmd;
        /// <summary>
        /// Header entry of the loaded file: the entry whose GroupName is "FileXMLInfo" in a
        /// configuration or backup file, or entry 0 in a licence file. It stays null when no such
        /// entry was read.
        /// </summary>
        private CyvaLio.Utility.FileCfgManager.ParameterInfo FileInfo;
        /// <summary>
        /// Flag word from entry 1 of a licence file, tested bit by bit against EclsEnable.
        /// </summary>
        private uint EclsEnables;
        #endregion Filed

        #region Constructor

        /// <summary>
        /// Sets up the view state for the chosen mode, loads the file, and decides whether upload
        /// is allowed. A failed check leaves UploadBtnIsEnabled false and puts the reason in
        /// UploadInfo.
        /// </summary>
        public UploadFileViewModel(string _fileName, UploadModes _uploadMode, bool _clone)
        {
            this.UploadFileName = _fileName;
            this.UploadMode = _uploadMode;
            this.Clone = _clone;

            // With either firmware value missing, VersioneFW stays 0. Then no SEE_* parameter is
            // renamed when the file is loaded.
            if (DeviceMeasures.FwVersion != null && DeviceMeasures.FwRevision != null)
            {
                this.VersioneFW = (DeviceMeasures.FwVersion.Value * 100) + DeviceMeasures.FwRevision.Value;
            }
            else
            {
                this.VersioneFW = 0;
            }
            this.UploadInfo = "";
            // Backup and licence modes always show the info box and hide the current-parameter
            // panels. Configuration mode shows the info box only when its check fails.
            if (this.UploadMode == UploadModes.Backup || this.UploadMode == UploadModes.Ecls)
            {
                this.ActParamVisibility = Visibility.Hidden;
                this.ActParamValVisibility = Visibility.Hidden;
                this.UploadInfoVisibility = Visibility.Visible;
            }
            else
            {
                this.UploadInfoVisibility = Visibility.Hidden;
            }

            // Keeps the text after the last backslash. For example, "C:\cfg\a.xml" gives "a.xml".
            // With no backslash, LastIndexOf returns -1, so pos is 0 and the whole name is kept.
            int pos = this._uploadFileName.LastIndexOf(@"\") + 1;
            string name = this._uploadFileName.Substring(pos);
            FileToUploadName = name;
            // In cloning mode the title is tagged and the current name and value panels stay
            // visible during the upload.
            if (Clone)
            {
                FileToUploadName += "  [CLONING]";
                ActParamVisibility = Visibility.Visible;
                ActParamValVisibility = Visibility.Visible;
            }
            
            // The timer is created stopped here. UploadFile starts it only after the connection is
            // in one-shot mode.
            UploadTimerInit();
            this.UploadBtnIsEnabled = true;
            this.UploadProgressValue = 0;
            this.UploadProgressVisibility = Visibility.Hidden;
            this.ButtonContent = "Upload";

            // Each branch that returns early has already disabled the button, so the command
            // cannot be run on a rejected file.
            switch (this.UploadMode)
            {
                case UploadModes.Configuration:
                {
                    // Fills ListaToUpload and FileInfo. A file whose description contains "808" is
                    // accepted only when the running XML file name contains "MC406". Any other
                    // file's description must contain the running XML file name.
                    LoadParametersFileInfo(this.UploadFileName);
                    // A file that cannot be read, or has no info entry, is refused as a wrong target.
                    if (FileInfo?.Description.Contains("808") == true)
                    {
                        // An "808" file on a device whose running XML file name lacks "MC406" is
                        // rejected with the wrong-target message.
                        if (!(DeviceParameters.RunningXmlFile.Contains("MC406")))
                        {
                            this.UploadInfoVisibility = Visibility.Visible;
                            this.UploadInfo = "Unable To Upload This File\r\nWrong Target Type";
                            this.UploadBtnIsEnabled = false;
                            return;
                        }
                    }
                    else if (!(FileInfo?.Description.Contains(DeviceParameters.RunningXmlFile) == true))
                    {
                            // Same rejection for a description that does not contain the running
                            // XML file name, including the case of no header entry.
                            this.UploadInfoVisibility = Visibility.Visible;
                            this.UploadInfo = "Unable To Upload This File\r\nWrong Target Type";
                            this.UploadBtnIsEnabled = false;
                            return;
                    }

                }
                break;

                case UploadModes.Backup:
                {
                    // Reads the backup with the same loader as configuration files, so the same
                    // read-only filtering and renaming apply.
                    LoadParametersFileInfo(UploadFileName);
                    // Without the file's info entry, a clone too is refused below.
                    if (Clone && FileInfo != null)
                    {
                        // Cloning skips the converter ID check and only shows the header fields:
                        // Name, Description and ValAsString.
                        UploadInfo = "Converter ID:\t" + FileInfo.Name + "\r\nSensor ID:\t" + FileInfo.Description + "\r\nDate:\t" + FileInfo.ValAsString;
                        return;
                    }
                    // A non-clone backup is accepted only when the header Name contains the
                    // connected converter's ID string. For example, a Name of "AB123-01" accepts
                    // the ID "AB123".
                    if (FileInfo?.Name.Contains(UserInterface.ConverterId.ValAsString) == true)
                    {
                        UploadInfo = "Converter ID:\t" + FileInfo.Name + "\r\nSensor ID:\t" + FileInfo.Description + "\r\nDate:\t" + FileInfo.ValAsString;
                    }
                    else
                    {
                        // Concatenating a null FileInfo?.Name adds nothing, so the text ends after
                        // "Required ".
                        UploadInfo = "Converter Part Number is incorrect!\r\nRequired " + FileInfo?.Name;
                        UploadBtnIsEnabled = false;
                    }
                }
                break;

                case UploadModes.Ecls:
                {
                    // LoadLicenceFile returns true only when the temporary key matches, or when
                    // the converter ID matches and every flagged entry was read.
                    if (LoadLicenceFile(UploadFileName))
                    {
                        // ProbeType is non-empty only when the pressure bit was set and the
                        // converter matched.
                        if (ProbeType != string.Empty)
                            this.UploadInfo = "Garvavan License File\r\nConverter ID: " + FileInfo.Name + "\r\nPressure Probe: " + ProbeType + " ID: " + ProbeID;
                        else if(this.NuovaLicenza.HWid != null)
                        {
                            // Temporary licence: the button reads "Apply" because UploadFile
                            // registers the licence without any EEPROM writes.
                            this.UploadInfo = "Garvavan License File\r\nKey: " + FileInfo.Name + "\r\nLicence Time: " + NuovaLicenza.DurataLicenzaStr + " - Mode: " + NuovaLicenza.ModoLicenzaStr;
                            ButtonContent = "Apply";
                        }
                        else
                            this.UploadInfo = "Garvavan License File\r\nConverter ID: " + FileInfo.Name;
                    }
                    else
                    {
                        // LoadLicenceFile sets HWid even when the hardware key does not match.
                        // This tells a wrong temporary key apart from a converter mismatch.
                        if(this.NuovaLicenza.HWid != null)
                        {
                            this.UploadInfo = "Garvavan License File\r\nKey Incorrect";
                            ButtonContent = "Apply";
                        }
                        else
                            this.UploadInfo = "Converter Part Number is incorrect!\r\nRequired " + FileInfo?.Name;
                        // Every licence file that fails to load or match leaves the button
                        // disabled.
                        this.UploadBtnIsEnabled = false;
                    }
                }
                break;
            }
        }
        
        #endregion //Constructor

        #region ViewModel Properties

        public int VersioneFW
        {
            get 
            { 
                return _versioneFW; 
            }
            set
            {
                if (value != _versioneFW)
                {
                    _versioneFW = value;
                    OnPropertyChanged("VersioneFW");
                }
            }
        }

        public System.Windows.Visibility UploadProgressVisibility
        {
            get 
            { 
                return _uploadProgressVisibility; 
            }
            set
            {
                if (value != _uploadProgressVisibility)
                {
                    _uploadProgressVisibility = value;
                    OnPropertyChanged("UploadProgressVisibility");
                }
            }
        }

        public System.Windows.Visibility ActParamVisibility
        {
            get 
            { 
                return _actParamVisibility; 
            }
            set
            {
                if (value != _actParamVisibility)
                {
                    _actParamVisibility = value;
                    OnPropertyChanged("ActParamVisibility");
                }
            }
        }
 
        public System.Windows.Visibility ActParamValVisibility
        {
            get
            {
                return _actParamValVisibility;
            }
            set
            {
                if (value != _actParamValVisibility)
                {
                    _actParamValVisibility = value;
                    OnPropertyChanged("ActParamValVisibility");
                }
            }
        }

        public string ButtonContent
        {
            get
            {
                return _buttonContent;
            }
            set
            {
                if (value != _buttonContent)
                {
                    _buttonContent = value;
                    OnPropertyChanged("ButtonContent");
                }
            }
        }

        public string UploadFileName
        {
            get 
            { 
                return _uploadFileName; 
            }
            set
            {
                if (value != _uploadFileName)
                {
                    _uploadFileName = value;
                    OnPropertyChanged("UploadFileName");
                }
            }
        }

        public UploadModes UploadMode 
        { 
            get 
            { 
                return _uploadMode; 
            }
            set
            {
                if (value != _uploadMode)
                {
                    _uploadMode = value;
                    OnPropertyChanged("UploadMode");
                }
            }
        }

        public string FileToUploadName 
        { 
            get 
            { 
                return _fileToUploadName; 
            }
            set
            {
                if (value != _fileToUploadName)
                {
                    _fileToUploadName = value;
                    OnPropertyChanged("FileToUploadName");
                }
            }
        }

        public string ActParamName 
        { 
            get 
            { 
                return _actParamName; 
            }
            set
            {
                if (value != _actParamName)
                {
                    _actParamName = value;
                    OnPropertyChanged("ActParamName");
                }
            }
        }

        public string ActParamValue 
        { 
            get 
            { 
                return _actParamValue; 
            }
            set
            {
                if (value != _actParamValue)
                {
                    _actParamValue = value;
                    OnPropertyChanged("ActParamValue");
                }
            }
        }

        public string UploadParamCount 
        { 
            get 
            { 
                return _uploadParamCount; 
            }
            set
            {
                if (value != _uploadParamCount)
                {
                    _uploadParamCount = value;
                    OnPropertyChanged("UploadParamCount");
                }
            }
        }

        public string UploadInfo 
        { 
            get 
            { 
                return _uploadInfo; 
            }
            set
            {
                if (value != _uploadInfo)
                {
                    _uploadInfo = value;
                    OnPropertyChanged("UploadInfo");
                }
            }
        }

        public System.Windows.Visibility UploadInfoVisibility 
        { 
            get 
            { 
                return _uploadInfoVisibility; 
            }
            set
            {
                if (value != _uploadInfoVisibility)
                {
                    _uploadInfoVisibility = value;
                    OnPropertyChanged("UploadInfoVisibility");
                }
            }
        }

        public int UploadProgressValue 
        { 
            get 
            { 
                return _uploadProgressValue; 
            }
            set
            {
                if (value != _uploadProgressValue)
                {
                    _uploadProgressValue = value;
                    OnPropertyChanged("UploadProgressValue");
                }
            }
        }
        
        public int UploadProgressMaximum 
        { 
            get 
            { 
                return _uploadProgressMaximum; 
            }
            set
            {
                if (value != _uploadProgressMaximum)
                {
                    _uploadProgressMaximum = value;
                    OnPropertyChanged("UploadProgressMaximum");
                }
            }
        }

        public bool UploadBtnIsEnabled 
        { 
            get 
            { 
                return _uploadBtnIsEnabled; 
            }
            set
            {
                if (value != _uploadBtnIsEnabled)
                {
                    _uploadBtnIsEnabled = value;
                    OnPropertyChanged("UploadBtnIsEnabled");
                }
            }
        }

        public bool Clone
        {
            get { return _clone; }
            set
            {
                if (value != _clone)
                {
                    _clone = value;
                    OnPropertyChanged("Clone");
                }
            }
        }

        public string ProbeType
        {
            get { return _probeType; }
            set
            {
                if (value != _probeType)
                {
                    _probeType = value;
                    OnPropertyChanged("ProbeType");
                }
            }
        }

        public string ProbeID
        {
            get { return _probeID; }
            set
            {
                if (value != _probeID)
                {
                    _probeID = value;
                    OnPropertyChanged("ProbeID");
                }
            }
        }

        /// <summary>
        /// The getter creates an empty licence on first read, without a change notification. This
        /// way HWid can be tested before any licence file has been loaded.
        /// </summary>
        public CommonResources.TempLicenza NuovaLicenza
        {
            get
            {
                if (this._nuovaLicenza == null)
                {
                    this._nuovaLicenza = new CommonResources.TempLicenza();
                }
                return this._nuovaLicenza;
            }
            set
            {
                if (value != this._nuovaLicenza)
                {
                    this._nuovaLicenza = value;
                    OnPropertyChanged("NuovaLicenza");
                }
            }
        }

        public uint ModoLicenza
        {
            get { return _modoLicenza; }
            set
            {
                if (value != _modoLicenza)
                {
                    _modoLicenza = value;
                    OnPropertyChanged("ModoLicenza");
                }
            }
        }

        public string ChiaveLicenza
        {
            get { return _chiaveLicenza; }
            set
            {
                if (value != _chiaveLicenza)
                {
                    _chiaveLicenza = value;
                    OnPropertyChanged("ChiaveLicenza");
                }
            }
        }

        #endregion //ViewModel Properties

        #region Conversion Timer Logic
        
        /// <summary>
        /// Each call makes a new timer with a one-second interval and attaches the tick handler to
        /// it. Stop here only makes sure the fresh timer is idle.
        /// </summary>
        public void UploadTimerInit()
        {
            UploadTimer = new DispatcherTimer();
            UploadTimer.Tick += new EventHandler(UploadTimer_Tick);
            UploadTimer.Interval = new TimeSpan(0, 0, 1);
            UploadTimer.Stop();
        }

        /// <summary>
        /// Sends one write for the current index and then stops the timer. The next write therefore
        /// waits until Cmd_Completed restarts the timer.
        /// </summary>
        void UploadTimer_Tick(object sender, EventArgs e)
        {
            WriteEEPROM tmp = new WriteEEPROM(Connection.portHandler);
            tmp.Variable = ListaToUpload[UploadCounter];
            tmp.Completed += new CommandCompletedEventHandler(Cmd_Completed);
            tmp.send();
            UploadTimer.Stop();
            // Shows the name and value being written in the panels.
            ActParamName = ListaToUpload[UploadCounter].Name;
            ActParamValue = " Value: " + ListaToUpload[UploadCounter].ValAsString;
        
        }

        /// <summary>
        /// Handles the result of one write and decides what happens next. On success it moves to
        /// the next parameter or finishes. A reported error aborts the upload. A non-success
        /// outcome is retried, and after the retries run out the parameter is skipped.
        /// </summary>
        void Cmd_Completed(object sender, CommandCompletedEventArgs e)
        {
            WriteEEPROM _sender = sender as WriteEEPROM;
            if (sender == null)
                return;
            
            string MessageBoxTitle = "File Upload";
            // The localized texts are looked up on every completion. Only the fail text is used,
            // in the abort dialog.
            string MessageBoxSuccessTitle = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, LocalizeDictionary.Instance.Culture).ToString();
            string MessageBoxFailTitle = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, LocalizeDictionary.Instance.Culture).ToString();
            if ((e.Error == null) && (e.Result.Outcome == CommandResultOutcomes.CommandSuccess))
            {
                TryCounter = 0;
                // With 10 parameters, indexes 0 to 8 advance and restart the timer. Completing
                // index 9 takes the else branch and ends the upload.
                if (UploadCounter < ListaToUpload.Count - 1)
                {
                    UploadCounter++;
                    UploadProgressValue = UploadCounter;
                    UploadParamCount = UploadProgressValue.ToString() + "/" + UploadProgressMaximum.ToString();
                    UploadTimer.Start();
                }
                else
                {
                    // Progress is set to Count, so the display reads "10/10" for ten parameters.
                    UploadProgressValue = ListaToUpload.Count;
                    UploadParamCount = UploadProgressValue.ToString() + "/" + UploadProgressMaximum.ToString();
                    UserInterface.ShowSystemMSG("File Upload Copleted");
                    UploadProgressVisibility = Visibility.Hidden;
                    ActParamVisibility = Visibility.Hidden;
                    ActParamValVisibility = Visibility.Hidden;
                    UploadInfo = "";
                    UploadCounter = 0;
                    // Restarts the connection's normal operation after the one-shot mode set in
                    // UploadFile. The same call is made on every path that ends an upload.
                    Connection.Start();
                    UploadBtnIsEnabled = true;
                    // Skipped parameters are saved as an XML ParameterInfo list in the settings
                    // folder. For example, "a.xml" gives "a_UploadErrors.log". Each entry holds
                    // the parameter name in Description and its value in ValAsString, and any
                    // failure while writing the log is ignored.
                    if (ListaFailUpload.Count > 0)
                    {
                        try
                        {
                            string failFileName = CommResources.SettingsFolder + "\\" + Path.GetFileNameWithoutExtension(UploadFileName) + "_UploadErrors.log";
                            List<CyvaLio.Utility.FileCfgManager.ParameterInfo> failAck = new List<CyvaLio.Utility.FileCfgManager.ParameterInfo>();
                            foreach (ITargetWritable failedParam in ListaFailUpload)
                            {
                                CyvaLio.Utility.FileCfgManager.ParameterInfo failedInfo = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
                                failedInfo.Description = failedParam.Name;
                                failedInfo.ValAsString = failedParam.ValAsString;
                                failAck.Add(failedInfo);
                            }
                            XmlSerializer xmlTmp = new XmlSerializer(typeof(List<ParameterInfo>));
                            try
                            {
                                TextWriter writer = new StreamWriter(failFileName);
                                xmlTmp.Serialize(writer, failAck);
                                writer.Close();
                            }
                            catch
                            {
                            }
                        }
                        catch { }
                    }
                    // In licence mode the source file is deleted only after the last parameter
                    // completes successfully. An aborted upload keeps the file.
                    if (UploadMode == UploadModes.Ecls)
                        File.Delete(UploadFileName);
                }
            }
            else
            {
                // A transport or command error is not retried: the whole upload stops at the
                // current index and the error text goes to UploadInfo.
                if (e.Error != null)
                {
                    MessageBox.Show(e.Error.Message, MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    UploadProgressVisibility = Visibility.Hidden;
                    ActParamVisibility = Visibility.Hidden;
                    ActParamValVisibility = Visibility.Hidden;
                    UploadInfo = e.Error.Message;
                    UploadCounter = 0;
                    Connection.Start();
                    UploadBtnIsEnabled = true;
                }
                else
                {
                    // TryCounter counts 0 through 4 before it reaches the limit. A parameter is
                    // therefore sent six times in all before it is recorded as failed.
                    if (TryCounter++ < 5)
                        UploadTimer.Start();
                    else
                    {
                        // The parameter comes from the completed command, so it is the one that
                        // was actually sent.
                        ListaFailUpload.Add(_sender.Variable);
                        // Seven failed parameters, or a failed last one, end the upload.
                        if ((ListaFailUpload.Count >= 7) || (UploadCounter >= ListaToUpload.Count - 1))
                        {
                            MessageBox.Show(MessageBoxFailTitle, MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            UploadProgressVisibility = Visibility.Hidden;
                            ActParamVisibility = Visibility.Hidden;
                            ActParamValVisibility = Visibility.Hidden;
                            UploadCounter = 0;
                            Connection.Start();
                            UploadBtnIsEnabled = true;
                            return;
                        }
                        // A skipped parameter advances the index like a success, and the progress
                        // display counts it.
                        UploadCounter++;
                        UploadProgressValue = UploadCounter;
                        UploadParamCount = UploadProgressValue.ToString() + "/" + UploadProgressMaximum.ToString();
                        TryCounter = 0;
                        UploadTimer.Start();
                    }
                }
            }
        }          

        #endregion //Timer Logic

        #region Upload

        /// <summary>
        /// The command is created on first access and only wraps UploadFile. Whether it can run is
        /// controlled through UploadBtnIsEnabled.
        /// </summary>
        public ICommand UploadFileCmd
        {
            get
            {
                if (_uploadFileCmd == null)
                {
                    _uploadFileCmd = new RelayCommand(param => this.UploadFile());
                }
                return _uploadFileCmd;
            }
        }

        /// <summary>
        /// Licence mode with a temporary licence (HWid set) only registers the licence. Every other
        /// mode starts the timed EEPROM write loop on the list built in the constructor.
        /// </summary>
        async private void UploadFile()
        {
            bool finish = false;
            switch (this.UploadMode)
            {
                case UploadModes.Configuration:
                {
                    break;
                }
                case UploadModes.Backup:
                {
                    if (this.Clone)
                        this.UploadInfoVisibility = Visibility.Hidden;
                    else
                        UploadInfo = "Loading Backup...";
                    break;
                }
                case UploadModes.Ecls:
                {
                    // A set HWid means LoadLicenceFile found a temporary licence entry, so nothing
                    // is written to the device.
                    if (this.NuovaLicenza.HWid != null)
                    {
                        finish = true;
                    }
                    else
                        UploadInfo = "Loading License...";
                    break;
                }
            }
            if(finish)
            {
                // When registration is refused, the info box reads "Licence Already Used".
                // Otherwise it shows the expiry and the licence state is checked again.
                if (CommResources.UpdateLicenceRegister(this.NuovaLicenza))
                {
                    UploadInfo = "Licence Loaded\r\nExpiring date/time: " + NuovaLicenza.ScadenzaLicenza.ToString("dd/MM/yyyy HH:mm");
                    CommResources.CheckLicence();
                }
                else
                    UploadInfo = "Licence Already Used";
                // The button is disabled after applying, whatever the result, so the licence
                // cannot be applied twice from this instance.
                ButtonContent = "OK";
                UploadBtnIsEnabled = false;
            }
            else
            {

                // The progress range is the number of parameters queued by the constructor's load.
                // For example, 25 parameters display "0/25".
                UploadProgressMaximum = ListaToUpload.Count;
                UploadProgressValue = 0;
                UploadProgressVisibility = Visibility.Visible;
                UploadParamCount = UploadProgressValue.ToString() + "/" + UploadProgressMaximum.ToString();
                // Awaits the connection's switch to one-shot command timing before the first write
                // is timed. The UI thread stays free during the wait.
                await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
                TryCounter = 0;
                ListaFailUpload = new List<ITargetWritable>();
                UploadTimer.Start();
                // The button stays disabled until Cmd_Completed ends or aborts the upload.
                UploadBtnIsEnabled = false;
            }
        }

        

        /// <summary>
        /// Deserializes a ParameterInfo list. The header entry is taken as FileInfo, and every
        /// other entry that CheckUnwritablePar allows is added to ListaToUpload, after some are
        /// adjusted. Read and parse errors are only shown in a message box, so FileInfo and
        /// ListaToUpload keep their earlier values.
        /// </summary>
        public void LoadParametersFileInfo(string filename)
        {
            List<CyvaLio.Utility.FileCfgManager.ParameterInfo> ParametersList = new List<CyvaLio.Utility.FileCfgManager.ParameterInfo>();
            XmlSerializer xml = new XmlSerializer(typeof(List<ParameterInfo>));
            
            try
            {  
                TextReader reader = new StreamReader(filename);
                try
                {
                    List<CyvaLio.Utility.FileCfgManager.ParameterInfo> temp_list = (List<ParameterInfo>)xml.Deserialize(reader);
                    // The list is replaced only after deserializing succeeds. With several
                    // "FileXMLInfo" entries, the last one becomes FileInfo.
                    ListaToUpload = new List<ITargetWritable>();

                    foreach (CyvaLio.Utility.FileCfgManager.ParameterInfo tmpPar in temp_list)
                    {
                        if (tmpPar.GroupName == "FileXMLInfo")
                        {
                            FileInfo = tmpPar;
                        }
                        else
                        {
                            if (CheckUnwritablePar(tmpPar))
                            {
                                switch (tmpPar.Name)
                                {
                                    // A calibration date longer than 8 characters is cut to its
                                    // first 8. For example, a 10-character value keeps characters
                                    // 0 to 7.
                                    case "EE_CAL_DATE":
                                        if (tmpPar.ValAsString.Length > 8)
                                            tmpPar.ValAsString = tmpPar.ValAsString.Substring(0, 8);
                                        break;

                                    // On firmware above 138 the parameter is renamed to its EE_
                                    // form with index 48. At 138 or below it is queued as read
                                    // from the file. The two cases below do the same with indexes
                                    // 49 and 50.
                                    case "SEE_UT_FLOW":
                                        if (VersioneFW > 138)
                                        {
                                            tmpPar.Name = "EE_UT_FLOW";
                                            tmpPar.Index = 48;
                                        }
                                        break;

                                    case "SEE_TB_FLOW":
                                        if (VersioneFW > 138)
                                        {
                                            tmpPar.Name = "EE_TB_FLOW";
                                            tmpPar.Index = 49;
                                        }
                                        break;

                                    case "SEE_NDEC_INST":
                                        if (VersioneFW > 138)
                                        {
                                            tmpPar.Name = "EE_NDEC_INST";
                                            tmpPar.Index = 50;
                                        }
                                        break;
                                }
                                // The possibly renamed entry is handed to the file manager, which
                                // adds it to ListaToUpload.
                                Files.AddParToList(ListaToUpload, tmpPar);
                            }
                        }
                    }
                    // The reader is closed on both the success and the error path.
                    reader.Close();

                }
                catch (Exception ex)
                {
                    reader.Close();
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns false for parameters that must not be written, and true otherwise. Checks run in
        /// this order: the shared read-only list, then GSM names (EE_GSMinstalled is kept, any
        /// other name containing "EE_GSM" is dropped), then lists for the current running key.
        /// </summary>
        public bool CheckUnwritablePar(CyvaLio.Utility.FileCfgManager.ParameterInfo par)
        {
            //Parametri read only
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
                case "EE_DISPLAY_CHARGE_PUMP":
                case "EE_EVENTLOG_FIRST_IDX":
                case "EE_EVENTLOG_NEXT_IDX":
                case "EE_EVENTLOG_INDEXEX_BASE":
                case "EE_EVENTLOG_RECORDS_BASE":
                case "SEE_PULSE_VOL_OLD":
                case "EE_ALARM_OUT_MASK":
                case "SEE_NDEC_INST_OLD":
                case "SEE_UT_PULSE_OLD":
                case "EE_BATT_AUTOSAVE":
                case "EE_PROTOCOL_V":
                case "EE_PROTOCOL_R":
                case "EE_PULSES_OUT_uAh_ALARM":
                case "EE_PULSES_OUT_ENERGY_GUARD":
                case "SEE_UT_FLOW_OLD":
                case "SEE_TB_FLOW_OLD":
                    return false;
            }
            //Parametri GSM non aggiornati
            if (par.Name.Contains("EE_GSMinstalled"))
                return true;
            else if (par.Name.Contains("EE_GSM"))
                return false;

            // Further parameters excluded only when the running key is MC406.
            if (DeviceParameters.RunningKey == UniversalConnect.Memory.Parameters.RunningKeys.MC406)
            {
                switch (par.Name)
                {
                    #region MC808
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
                    case "SEE_TMEAS_SD24_808_DOUBLE":
                    case "SEE_TMEAS_SD24_808_SINGLE":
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
                    #endregion

                }
            }            
            
            // Further parameters excluded only when the running key is MC7000.
            if (DeviceParameters.RunningKey == UniversalConnect.Memory.Parameters.RunningKeys.MC7000)
            {
                switch (par.Name)
                {
                    #region MC530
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
                    case "EE_SUSPEND_CNT":
                        return false;
                    #endregion //MC530

                    // On this key, firmware below 103 also excludes EE_DETECT_PWR_INTERR. For
                    // example, version 1 revision 2 gives 102 and the parameter is dropped.
                    default:
                        {
                            if (DeviceMeasures.FwVersion.Value * 100 + DeviceMeasures.FwRevision.Value < 103 && par.Name == "EE_DETECT_PWR_INTERR")
                                return false;
                        }
                        break;
                }
            }            
            // Any name not matched above is writable.
            return true;
        }

        /// <summary>
        /// Reads a licence file laid out by position. Entry 0 is the header and entry 1 is the flag
        /// word. Each set bit then takes the next entries in a fixed order. A missing entry throws,
        /// and the catch turns that into a message box and a false result.
        /// </summary>
        public bool LoadLicenceFile(string filename)
        {

            List<CyvaLio.Utility.FileCfgManager.ParameterInfo> ParametersList = new List<CyvaLio.Utility.FileCfgManager.ParameterInfo>();
            XmlSerializer xml = new XmlSerializer(typeof(List<ParameterInfo>));

            try
            {
                TextReader reader = new StreamReader(filename);
                try
                {
                    ParametersList = (List<ParameterInfo>)xml.Deserialize(reader);
                    reader.Close();
                    ListaToUpload = new List<ITargetWritable>();

                    // A file with fewer than two entries throws here and ends in the catch below.
                    FileInfo = ParametersList[0];
                    EclsEnables = (uint)ParametersList[1].Value;
                    int i = 2;
                    ProbeType = string.Empty;
                    ProbeID = string.Empty;
                    // A temporary licence uses entries 2 to 4 (duration, mode and key parts) and
                    // returns without looking at any other bit.
                    if ((EclsEnables & (uint)EclsEnable.TempLicence) == (uint)EclsEnable.TempLicence)
                    {
                        // The stored hardware key must contain the header Name. Otherwise only
                        // HWid is set and false is returned.
                        if(CommResources.HwKey.Contains(FileInfo.Name))
                        {
                            NuovaLicenza.HWid = CommResources.HwKey;
                            NuovaLicenza.DurataLicenzaStr = ParametersList[i].ValAsString;
                            NuovaLicenza.DurataLicenza = (uint)ParametersList[i++].Value;
                            NuovaLicenza.ModoLicenzaStr = ParametersList[i].ValAsString;
                            NuovaLicenza.ModoLicenza = (uint)ParametersList[i++].Value;
                            // The key is the text of entry 4 followed by the string form of its
                            // Value.
                            NuovaLicenza.ChiaveLicenza = ParametersList[i].ValAsString + ParametersList[i].Value.ToString();
                            return true;
                        }
                        else
                        {
                            NuovaLicenza.HWid = CommResources.HwKey;
                            return false;
                        }
                    }
                    // All other licence kinds require the connected converter ID to contain the
                    // header Name.
                    if (UserInterface.ConverterId.ValAsString.Contains(FileInfo.Name))
                    {
                        // Pressure takes six entries: probe type, probe ID, then four parameters
                        // to write. For example, flags 0x21 (Sensor and Pressure) use entries 2 to
                        // 9 and queue six writes.
                        if ((EclsEnables & (uint)EclsEnable.Pressure) == (uint)EclsEnable.Pressure)
                        {
                            ProbeType = ParametersList[i++].ValAsString;
                            ProbeID = ParametersList[i++].ValAsString;

                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                        }
                        if ((EclsEnables & (uint)EclsEnable.Board420mA) == (uint)EclsEnable.Board420mA)
                        {
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                        }
                        if ((EclsEnables & (uint)EclsEnable.GSM) == (uint)EclsEnable.GSM)
                        {
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                        }
                        if ((EclsEnables & (uint)EclsEnable.BluetoothModbus) == (uint)EclsEnable.BluetoothModbus)
                        {
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                        }
                        // Freq stays true unless the insertion block was read. It decides whether
                        // the sensor bit takes one entry or two.
                        bool Freq = true;
                        // Insertion queues the next eleven entries in file order.
                        if ((EclsEnables & (uint)EclsEnable.Insertion) == (uint)EclsEnable.Insertion)
                        {
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            Freq = false;
                        }
                        // Sensor queues one entry, plus a second one when insertion was not set.
                        if ((EclsEnables & (uint)EclsEnable.Sensor) == (uint)EclsEnable.Sensor)
                        {
                            Files.AddParToList(ListaToUpload, ParametersList[i++]);
                            if (Freq)
                                Files.AddParToList(ListaToUpload, ParametersList[i++]);
                        }


                        return true;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    reader.Close();
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Deserializes filename and, on success, sets ListaToUpload to a new empty list. Read and
        /// parse errors are shown in a message box.
        /// </summary>
        public void LoadBackupFromFile(string filename, bool options_clone)
        {
            List<CyvaLio.Utility.FileCfgManager.ParameterInfo> ParametersList = new List<CyvaLio.Utility.FileCfgManager.ParameterInfo>();
            XmlSerializer xml = new XmlSerializer(typeof(List<ParameterInfo>));

            try
            {
                TextReader reader = new StreamReader(filename);
                try
                {
                    ParametersList = (List<ParameterInfo>)xml.Deserialize(reader);
                    ListaToUpload = new List<ITargetWritable>();
                    reader.Close();
                }
                catch (Exception ex)
                {
                    reader.Close();
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion //End Upload Section
        
        #region Useful Instances

        /// <summary>
        /// Each accessor returns the shared singleton on every read, so the values this class uses
        /// always come from the current global state.
        /// </summary>
        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
        }

        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }
        
        public CyvaLio.Utility.FileCfgManager Files
        {
            get { return CyvaLio.Utility.FileCfgManager.Instance; }
        }
        
        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        #endregion
    }
}
