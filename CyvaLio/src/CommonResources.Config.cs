using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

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

        /// <summary>
        /// Takes the running model's parameters (those the connection read) and loads the running
        /// device's menu file (settings folder, MenuCfg_&lt;device&gt;.xml) when there is one, which
        /// fills each group with the parameters it names.
        /// </summary>
        public void RefreshParamMenu()
        {
            DeviceParametersView = DeviceParameters.DeviceParametersViewList;
            string file = SettingsFolder + MenuFileName(DeviceParameters.RunningDevice.ToString());
            if (File.Exists(file))
                LoadMenu(file);
        }
    }
}
