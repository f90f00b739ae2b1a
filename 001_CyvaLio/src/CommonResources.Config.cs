using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using UniversalConnect;

namespace CyvaLio
{
    /// <summary>
    /// Configuration and backup state shared by the backup window, the file manager and the
    /// configuration page.
    /// </summary>
    public partial class CommonResources
    {
        public ObservableCollection<BackupFile> BackupFileList => _backupFileList ??= new ObservableCollection<BackupFile>();

        public ObservableCollection<BackupFile> BackupFileListFiltered => _backupFileListFiltered ??= new ObservableCollection<BackupFile>();

        public ObservableCollection<BackupCompare> BackupCompareList => _backupCompareList ??= new ObservableCollection<BackupCompare>();

        public Visibility BackupListVisibility
        {
            get { return _backupListVisibility; }
            set { if (value != _backupListVisibility) { _backupListVisibility = value; OnPropertyChanged(nameof(BackupListVisibility)); } }
        }

        public Visibility BackupCompareListVisibility
        {
            get { return _backupCompareListVisibility; }
            set { if (value != _backupCompareListVisibility) { _backupCompareListVisibility = value; OnPropertyChanged(nameof(BackupCompareListVisibility)); } }
        }

        public Visibility FilterVisibility
        {
            get { return _filterVisibility; }
            set { if (value != _filterVisibility) { _filterVisibility = value; OnPropertyChanged(nameof(FilterVisibility)); } }
        }

        /// <summary>True lists every backup (those of other converters disabled); false only the connected converter's.</summary>
        public bool BackupFilterSelect
        {
            get { return _backupFilterSelect; }
            set { if (value != _backupFilterSelect) { _backupFilterSelect = value; OnPropertyChanged(nameof(BackupFilterSelect)); } }
        }

        /// <summary>Lets a backup of another converter of the same family be restored onto the connected one.</summary>
        public bool ClonaConverter
        {
            get { return _clonaConverter; }
            set { if (value != _clonaConverter) { _clonaConverter = value; OnPropertyChanged(nameof(ClonaConverter)); } }
        }

        /// <summary>The EEPROM jumper of the converter is fitted, which lets protected (SEE_) parameters be written.</summary>
        public bool EEsecureJumper
        {
            get { return _eesecureJumper; }
            set { if (value != _eesecureJumper) { _eesecureJumper = value; OnPropertyChanged(nameof(EEsecureJumper)); } }
        }

        public bool AdvancedToollsIsOpen { get; set; }

        public bool RestoreBtnIsEnabled
        {
            get { return _restoreBtnIsEnabled; }
            set { if (value != _restoreBtnIsEnabled) { _restoreBtnIsEnabled = value; OnPropertyChanged(nameof(RestoreBtnIsEnabled)); } }
        }

        public bool ExportBtnIsEnabled
        {
            get { return _exportBtnIsEnabled; }
            set { if (value != _exportBtnIsEnabled) { _exportBtnIsEnabled = value; OnPropertyChanged(nameof(ExportBtnIsEnabled)); } }
        }

        public bool DeleteBtnIsEnabled
        {
            get { return _deleteBtnIsEnabled; }
            set { if (value != _deleteBtnIsEnabled) { _deleteBtnIsEnabled = value; OnPropertyChanged(nameof(DeleteBtnIsEnabled)); } }
        }

        public bool CompareBtnIsEnabled
        {
            get { return _compareBtnIsEnabled; }
            set { if (value != _compareBtnIsEnabled) { _compareBtnIsEnabled = value; OnPropertyChanged(nameof(CompareBtnIsEnabled)); } }
        }

        /// <summary>
        /// Picking a backup enables export, delete and compare (comparing is how another converter's
        /// backup gets cloned); restore only for an enabled one (same family, and this converter
        /// unless ClonaConverter).
        /// </summary>
        public BackupFile BackupSelected
        {
            get { return _backupSelected; }
            set
            {
                _backupSelected = value;
                ExportBtnIsEnabled = DeleteBtnIsEnabled = CompareBtnIsEnabled = value != null;
                RestoreBtnIsEnabled = value != null && value.IsEnabled;
                OnPropertyChanged(nameof(BackupSelected));
            }
        }

        public string BackupListFilter
        {
            get { return _backupListFilter; }
            set { if (value != _backupListFilter) { _backupListFilter = value; OnPropertyChanged(nameof(BackupListFilter)); } }
        }

        /// <summary>Lists the backups whose converter ID holds the filter text, in any case.</summary>
        public void BackupListFilterExec()
        {
            BackupFileListFiltered.Clear();
            foreach (BackupFile backup in BackupFileList)
                if (backup.ConverterID != null && backup.ConverterID.Contains(BackupListFilter ?? "", StringComparison.OrdinalIgnoreCase))
                    BackupFileListFiltered.Add(backup);
        }
    

        /// <summary>Lets the user pick a menu file (MenuCfg_*.xml), makes it the running menu and fills the groups.</summary>
        public void LoadMenuFile()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = SettingsFolder;
            dlg.DefaultExt = ".xml";
            dlg.Filter = "Xml file (*.xml)|*.xml|All files (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                RunningMenu = ReadMenuFile(dlg.FileName);
                RefreshParamMenu();
            }
        }

        /// <summary>
        /// Takes the running device's menu file (settings folder, MenuCfg_&lt;device&gt;.xml) when
        /// there is one, and fills each group with the parameters of the running model it names.
        /// </summary>
        public void RefreshParamMenu()
        {
            string file = SettingsFolder + MenuFileName(DeviceParameters.RunningDevice.ToString());
            if (File.Exists(file))
                RunningMenu = ReadMenuFile(file);
            if (RunningMenu == null)
                return;
            FillGroup(MidWritableParams, RunningMenu.MidWritableParams);
            FillGroup(MidWritableCom, RunningMenu.MidWritableCom);
            FillGroup(MidWritable420mA, RunningMenu.MidWritable420mA);
            FillGroup(FlowrateMeasOption, RunningMenu.FlowrateMeasOption);
            FillGroup(VisualizationOption, RunningMenu.VisualizationOption);
            FillGroup(FlowMeasAcquisitionSetup, RunningMenu.FlowMeasAcquisitionSetup);
            FillGroup(FlowMeasConditioning, RunningMenu.FlowMeasConditioning);
            FillGroup(Sensor, RunningMenu.Sensor);
            FillGroup(Linearization, RunningMenu.Linearization);
            FillGroup(PulseOutput, RunningMenu.PulseOutput);
            FillGroup(Out420mA, RunningMenu.Out420mA);
            FillGroup(EmptyPipeDetection, RunningMenu.EmptyPipeDetection);
            FillGroup(PressureMeasure, RunningMenu.PressureMeasure);
            FillGroup(TemperatureAndEnergyMeter, RunningMenu.TemperatureAndEnergyMeter);
            FillGroup(TimeoutAndPassword, RunningMenu.TimeoutAndPassword);
            FillGroup(GsmParams, RunningMenu.GsmParams);
            FillGroup(Bluetooth, RunningMenu.Bluetooth);
            FillGroup(Modbus, RunningMenu.Modbus);
            FillGroup(Utility, RunningMenu.Utility);
            FillGroup(Advanced, RunningMenu.Advanced);
        }

        private static ParametersMenu ReadMenuFile(string file)
        {
            using StreamReader reader = new StreamReader(file);
            return (ParametersMenu)new XmlSerializer(typeof(ParametersMenu)).Deserialize(reader);
        }

        /// <summary>An empty group keeps the "SelectToAdd" row that the menu editor works with.</summary>
        private void FillGroup(ObservableCollection<ParameterView> group, List<string> names)
        {
            group.Clear();
            foreach (string name in names ?? new List<string>())
            {
                ParameterView par = DeviceParametersView.FirstOrDefault(p => p.Name == name);
                if (par != null)
                    group.Add(par);
            }
            if (group.Count == 0)
                group.Add(new ParameterView { Index = 0, Name = "SelectToAdd", Description = "Select This Row To Add New Param", Info = new UniversalConnect.Memory.Parameters.TypeByte() });
        }
    }
}
