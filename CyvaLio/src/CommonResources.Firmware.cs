/*
 * Keeps a local register of firmware updates still waiting to be posted, holds the data read from
 * the update server, and loads the factory menu layout from an XML file. The pending register
 * works as a queue. InitUpdateList loads the unposted rows from SqLiteDataAccess, and
 * WriteFwUpdateRegister appends a new row once the database accepts it. GetFwUpdateRegister peeks
 * at the head, and UpdateFwUpdateRegister stamps that head and removes it. LoadMenuFile asks the
 * user for a file and hands it to LoadMenu, which deserializes a ParametersMenu into RunningMenu
 * and rebuilds every menu group from DeviceParametersView through MenuGroup. The server properties
 * only hold and announce values that are set elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using UniversalConnect;
using UniversalConnect.Memory;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        #region Firmware update register (local database)

        /// <summary>
        /// Firmware updates made here and not yet posted to the server, oldest first.
        /// </summary>
        public List<UpdateRegister> ListaUpdates
        {
            // The getter creates an empty list on first read, so callers never get null, even
            // before InitUpdateList; the setter compares list references, so only a new list
            // instance raises a notification.
            get { return _listaUpdates ??= new List<UpdateRegister>(); }
            set { if (value != _listaUpdates) { _listaUpdates = value; OnPropertyChanged(nameof(ListaUpdates)); } }
        }

        /// <summary>
        /// Loads the register rows that have no upload time yet.
        /// </summary>
        public void InitUpdateList()
        {
            // Replaces the whole list. A row counts as pending when its Upload_Time is null or
            // empty, which is why WriteFwUpdateRegister stores an empty string.
            ListaUpdates = SqLiteDataAccess.GetUpdateRegister().Where(r => string.IsNullOrEmpty(r.Upload_Time)).ToList();
        }

        /// <summary>
        /// The next update to post (it stays pending until UpdateFwUpdateRegister), or null.
        /// </summary>
        public UpdateRegister GetFwUpdateRegister()
        {
            return ListaUpdates.FirstOrDefault();
        }

        /// <summary>
        /// Marks the update GetFwUpdateRegister returned as posted: upload time stored, taken off the list.
        /// </summary>
        public void UpdateFwUpdateRegister()
        {
            // Takes the current head again instead of receiving a row, so it must follow the post
            // of that same head with no InitUpdateList in between; otherwise a different row would
            // be stamped.
            UpdateRegister posted = GetFwUpdateRegister();
            // An empty list leaves both the database and the list untouched.
            if (posted == null) return;
            // The stamp is the PC's local time; once it is non-empty, InitUpdateList no longer
            // loads the row.
            posted.Upload_Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            SqLiteDataAccess.UpdateRegisterUploadTime(posted);
            // After removal, the next GetFwUpdateRegister returns the following row, or null if
            // this was the last one.
            ListaUpdates.Remove(posted);
        }

        /// <summary>
        /// Records a firmware update of the connected device in the register, pending upload.
        /// </summary>
        public void WriteFwUpdateRegister(string _oldFw, string _newFw, string _newFwCrc32)
        {
            // BtBoardUpdate must be set before this call, because it decides whether DeviceType
            // records the BT_RS485 board or the running device. The IDs are taken from the values
            // currently held by UserInterface. Upload_Time starts empty, so the row stays pending
            // until it is posted.
            UpdateRegister reg = new UpdateRegister
            {
                Update_Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                DeviceType = BtBoardUpdate ? Parameters.ConverterModels.BT_RS485.ToString() : DeviceParameters.RunningDevice.ToString(),
                ConverterID = UserInterface.ConverterId.ValAsString,
                SensorID = UserInterface.SensorId.ValAsString,
                Old_FW = _oldFw,
                New_FW = _newFw,
                New_FW_CRC32 = _newFwCrc32,
                PowerMode = PowerMode.ToString(),
                Upload_Time = "",
            };
            // The row joins the in-memory queue only when the database insert reports success, so
            // this path never queues a row the database lacks.
            if (SqLiteDataAccess.AddUpdateRegister(reg))
                ListaUpdates.Add(reg);
        }

        /// <summary>
        /// True while the firmware being sent is the Bluetooth/RS485 board's.
        /// </summary>
        public bool BtBoardUpdate
        {
            get { return _btBoardUpdate; }
            set { if (value != _btBoardUpdate) { _btBoardUpdate = value; OnPropertyChanged(nameof(BtBoardUpdate)); } }
        }

        #endregion

        #region Update server data (WebUpdateService)

        public bool InternetAvaiable
        {
            get { return _internetAvaiable; }
            set { if (value != _internetAvaiable) { _internetAvaiable = value; OnPropertyChanged(nameof(InternetAvaiable)); } }
        }

        public Visibility InternetIconVisibility
        {
            get { return _internetIconVisibility; }
            set { if (value != _internetIconVisibility) { _internetIconVisibility = value; OnPropertyChanged(nameof(InternetIconVisibility)); } }
        }

        /// <summary>
        /// This list is replaced as a whole through its setter, while the View collection beside it
        /// is created once and kept for binding; the update-file and device-update lists below are
        /// paired the same way.
        /// </summary>
        public List<UpdateData> ListaFwUpdates
        {
            get { return _listaFwUpdates; }
            set { if (value != _listaFwUpdates) { _listaFwUpdates = value; OnPropertyChanged(nameof(ListaFwUpdates)); } }
        }

        public ObservableCollection<UpdateData> ListaFwUpdatesView
        {
            get { return _listaFwUpdatesView ??= new ObservableCollection<UpdateData>(); }
        }

        public Visibility ListaFwUpdatesVisibility
        {
            get { return _listaFwUpdatesVisibility; }
            set { if (value != _listaFwUpdatesVisibility) { _listaFwUpdatesVisibility = value; OnPropertyChanged(nameof(ListaFwUpdatesVisibility)); } }
        }

        public UpdateData LastMC608FwUpdates
        {
            get { return _lastMC608FwUpdates; }
            set { if (value != _lastMC608FwUpdates) { _lastMC608FwUpdates = value; OnPropertyChanged(nameof(LastMC608FwUpdates)); } }
        }

        public List<UpdateData> ListaUpdatesFiles
        {
            get { return _listaUpdatesFiles; }
            set { if (value != _listaUpdatesFiles) { _listaUpdatesFiles = value; OnPropertyChanged(nameof(ListaUpdatesFiles)); } }
        }

        public ObservableCollection<UpdateData> ListaUpdatesFilesView
        {
            get { return _listaUpdatesFilesView ??= new ObservableCollection<UpdateData>(); }
        }

        public List<UpdateRegisterServer> ListaDeviceUpdates
        {
            get { return _listaDeviceUpdates; }
            set { if (value != _listaDeviceUpdates) { _listaDeviceUpdates = value; OnPropertyChanged(nameof(ListaDeviceUpdates)); } }
        }

        public List<UpdateRegisterServer> ListaDeviceUpdatesSorted
        {
            get { return _listaDeviceUpdatesSorted; }
            set { if (value != _listaDeviceUpdatesSorted) { _listaDeviceUpdatesSorted = value; OnPropertyChanged(nameof(ListaDeviceUpdatesSorted)); } }
        }

        public ObservableCollection<UpdateRegisterServer> ListaDeviceUpdatesView
        {
            get { return _listaDeviceUpdatesView ??= new ObservableCollection<UpdateRegisterServer>(); }
        }

        public ObservableCollection<UpdateRegisterServer> ListaDeviceUpdatesViewFiltered
        {
            get { return _listaDeviceUpdatesViewFiltered ??= new ObservableCollection<UpdateRegisterServer>(); }
        }

        /// <summary>
        /// Shown while the server's firmware update log is being downloaded.
        /// </summary>
        public Visibility DownloadUpdateDataVisibility
        {
            get { return _downloadUpdateDataVisibility; }
            set { if (value != _downloadUpdateDataVisibility) { _downloadUpdateDataVisibility = value; OnPropertyChanged(nameof(DownloadUpdateDataVisibility)); } }
        }

        #endregion

        #region Menu file (factory menu editor)

        /// <summary>
        /// Opens a menu file (saved by SaveMenuFile) and shows its groups in the menu editor.
        /// </summary>
        public void LoadMenuFile()
        {
            // The dialog opens in the settings folder with a default file name built from the
            // running device; a cancelled dialog leaves the menu untouched.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = SettingsFolder;
            dlg.DefaultExt = ".xml";
            dlg.FileName = $"MenuCfg_{DeviceParameters.RunningDevice}";
            dlg.Filter = "Xml file (*.xml)|*.xml|All files (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // Any failure while reading, deserializing or building the groups is caught
                    // here. The message is shown only when CommExcEnable is set; otherwise the
                    // failure passes silently.
                    LoadMenu(dlg.FileName);
                }
                catch (Exception ex)
                {
                    if (CommExcEnable) MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads a menu file into RunningMenu and fills each group with the parameters it names.
        /// </summary>
        public void LoadMenu(string _fileName)
        {
            // RunningMenu is assigned only after Deserialize returns, so a malformed file leaves
            // the previous menu in place; the reader is closed before the groups are built.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ParametersMenu));
            using (TextReader reader = new StreamReader(_fileName))
                RunningMenu = (ParametersMenu)xmlSerializer.Deserialize(reader);
            // This must follow the assignment above, since every group is read from RunningMenu.
            // Each group property is replaced in turn, so a null group list makes MenuGroup throw
            // after the earlier groups have already been set.
            MidWritableParams = MenuGroup(RunningMenu.MidWritableParams);
            MidWritableCom = MenuGroup(RunningMenu.MidWritableCom);
            MidWritable420mA = MenuGroup(RunningMenu.MidWritable420mA);
            FlowrateMeasOption = MenuGroup(RunningMenu.FlowrateMeasOption);
            VisualizationOption = MenuGroup(RunningMenu.VisualizationOption);
            FlowMeasAcquisitionSetup = MenuGroup(RunningMenu.FlowMeasAcquisitionSetup);
            FlowMeasConditioning = MenuGroup(RunningMenu.FlowMeasConditioning);
            Sensor = MenuGroup(RunningMenu.Sensor);
            Linearization = MenuGroup(RunningMenu.Linearization);
            PulseOutput = MenuGroup(RunningMenu.PulseOutput);
            Out420mA = MenuGroup(RunningMenu.Out420mA);
            EmptyPipeDetection = MenuGroup(RunningMenu.EmptyPipeDetection);
            PressureMeasure = MenuGroup(RunningMenu.PressureMeasure);
            TemperatureAndEnergyMeter = MenuGroup(RunningMenu.TemperatureAndEnergyMeter);
            TimeoutAndPassword = MenuGroup(RunningMenu.TimeoutAndPassword);
            GsmParams = MenuGroup(RunningMenu.GsmParams);
            Bluetooth = MenuGroup(RunningMenu.Bluetooth);
            Modbus = MenuGroup(RunningMenu.Modbus);
            Utility = MenuGroup(RunningMenu.Utility);
            Advanced = MenuGroup(RunningMenu.Advanced);
        }

        /// <summary>
        /// The loaded parameters a group names, in the menu's order; null for an empty group, so its
        /// getter puts the "SelectToAdd" row back.
        /// </summary>
        private ObservableCollection<ParameterView> MenuGroup(List<string> _names)
        {
            // Each name takes the first parameter with exactly that Name, keeping the file's
            // order; unknown names are dropped and repeated names repeat the parameter. Example:
            // names A, X, B, with no X loaded, give the group A, B. DeviceParametersView must
            // already hold the device's parameters.
            List<ParameterView> pars = _names.Select(n => DeviceParametersView.FirstOrDefault(p => p.Name == n)).Where(p => p != null).ToList();
            // A group whose names all fail to match also gives null, the same as a group with no
            // names.
            return pars.Count == 0 ? null : new ObservableCollection<ParameterView>(pars);
        }

        #endregion
    }
}
