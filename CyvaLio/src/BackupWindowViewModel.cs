/*
 * Backs the backup window with commands that save, restore, delete, export and import backup files
 * through the FileCfgManager singleton. It also has a compare step that lists the parameters whose
 * values differ between the selected backup and the device's current settings. CompareBackup fills
 * CommonResources.BackupCompareList and swaps the visible panel. RestoreSelectedValuesCmd then
 * passes that list and the RestoreFileName set by the compare to RestoreParamList, and CancelCmd
 * swaps the panels back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using PelneTia;

using DevParams = UniversalConnect.Memory.Parameters;
using CyvaLio.Utility;

namespace CyvaLio
{
    public class BackupWindowViewModel : ObservableObject
    {
        ICommand _saveBackupCmd;
        ICommand _compareBackupCmd;

        /// <summary>
        /// Parameter lists read from the selected backup and from a fresh Compare-mode save; both
        /// are replaced on every compare.
        /// </summary>
        List<FileCfgManager.ParameterInfo> BackupCmpInfoList;
        List<FileCfgManager.ParameterInfo> CurrentCmpInfoList;

        string _currentCfgFile;
        string _backupCfgFile;
        string _restoreFileName;

        ICommand _restoreSelectedValuesCmd;
        ICommand _cancelCmd;
        ICommand _restoreBackupCmd;
        ICommand _deleteBackupCmd;
        ICommand _exportBackupCmd;
        ICommand _importBackupCmd;

        #region public properties

        public SkinData ActiveSkin
        {
            get
            {
                return SkinData.Instance;
            }
        }

        public DevParams DeviceParameters
        {
            get
            {
                return DevParams.Instance;
            }
        }
        public CommonResources CommResources
        {
            get
            {
                return CommonResources.Instance;
            }
        }

        public ReadOnlyParameters DeviceMeasures
        {
            get
            {
                return ReadOnlyParameters.Instance;
            }
        }

        public ConnectionManager Connection
        {
            get
            {
                return ConnectionManager.Instance;
            }
        }

        public FileCfgManager Files
        {
            get
            {
                return FileCfgManager.Instance;
            }
        }

        public UIElements UserInterface
        {
            get
            {
                return UIElements.Instance;
            }
        }
       
        #endregion

        /// <summary>
        /// Saves a backup in BackupFileModes.User; CompareBackup calls the same method with Compare
        /// mode to capture the current values.
        /// </summary>
        public ICommand SaveBackupCmd
        {
            get
            {
                if (_saveBackupCmd == null)
                {
                    _saveBackupCmd = new RelayCommand
                        (
                            param => Files.SaveBackupFile(true, FileCfgManager.BackupFileModes.User)
                        );
                }

                return _saveBackupCmd;
            }
        }

        public ICommand CompareBackupCmd
        {
            get
            {
                if (_compareBackupCmd == null)
                {
                    _compareBackupCmd = new RelayCommand(param => CompareBackup());
                }

                return _compareBackupCmd;
            }
        }

        /// <summary>
        /// Expects a backup to be selected, because BackupSelected is dereferenced without a check.
        /// For example, ConverterID 123 with a SaveMode that renders as User gives RestoreFileName
        /// 123_User.rst. The current settings are saved as a Compare-mode backup and read back, so
        /// both sides are compared as ParameterInfo lists of the same form.
        /// </summary>
        private void CompareBackup()
        {
            BackupCfgFile = CommResources.BackupSelected.FileID;
            RestoreFileName = CommResources.BackupSelected.ConverterID + "_" + CommResources.BackupSelected.SaveMode + ".rst";

            CommonResources.BackupFile SaveFileInfo = Files.SaveBackupFile(false, FileCfgManager.BackupFileModes.Compare);
            CurrentCmpInfoList = Files.LoadParametersInfoList(SaveFileInfo.FileID);

            BackupCmpInfoList = Files.LoadParametersInfoList(BackupCfgFile);

            // Cleared first so that rows from an earlier compare do not remain.
            CommResources.BackupCompareList.Clear();

            // Every backup entry is checked against every current entry, and Contains combined
            // with equal Length amounts to an exact name match. Entries in the FileXMLInfo group
            // are skipped, and only pairs whose ValAsString differ become rows. A current list
            // holding the same name twice yields two rows.
            foreach (var BackupParam in BackupCmpInfoList)
            {
                foreach (var Param in CurrentCmpInfoList)
                {
                    //Name of Parameter to be mode 'conttoto' changed to folw when
                    //was in reference in original program 'conttotcb'
                    //So when the search is between 'conttot' and 'conttotCB' 
                    //the second find conttotCB is not identifed in the filter
                    //as different because the filter do not compare
                    //length of words.
                    //If extranieus to devices variable like COnttotCB is found
                    // the value found save by this is prefered and registered.
                    if (Param.Name.Contains(BackupParam.Name) && 
                        !Param.GroupName.Contains("FileXMLInfo") && 
                        (Param.Name.Length == BackupParam.Name.Length) && 
                        (Param.ValAsString != BackupParam.ValAsString))
                    {
                        CommonResources.BackupCompare NewParam = new CommonResources.BackupCompare();
                        NewParam.Name = Param.Name;
                        NewParam.Description = Param.Description;
                        NewParam.BackupValue = BackupParam.ValAsString;
                        NewParam.CurrentValue = Param.ValAsString;
                        // Each differing parameter starts out marked for restore.
                        NewParam.Restore = true;
                        CommResources.BackupCompareList.Add(NewParam);

                    }
                }
            }

            // When nothing differs, the backup list stays on screen and the user is only told that
            // no parameters changed.
            if (CommResources.BackupCompareList.Count != 0)
            {
                CommResources.BackupCompareListVisibility = Visibility.Visible;
                CommResources.BackupListVisibility = Visibility.Collapsed;
            }
            else
            {
                MessageBox.Show("No Parameters Modified", "Backup Compare",
                       MessageBoxButton.OK,
                       MessageBoxImage.Information);
            }
        }

        public string CurrentCfgFile
        {
            get
            {
                return _currentCfgFile;
            }
            set
            {
                // Notifies only when the value actually changes; the two setters below follow the
                // same pattern.
                if (_currentCfgFile != value)
                {
                    _currentCfgFile = value;
                    OnPropertyChanged("CurrentCfgFile");
                }
            }
        }

        public string BackupCfgFile
        {
            get
            {
                return _backupCfgFile;
            }
            set
            {
                if (_backupCfgFile != value)
                {
                    _backupCfgFile = value;
                    OnPropertyChanged("BackupCfgFile");
                }
            }
        }

        public string RestoreFileName
        {
            get
            {
                return _restoreFileName;
            }
            set
            {
                if (_restoreFileName != value)
                {
                    _restoreFileName = value;
                    OnPropertyChanged("RestoreFileName");
                }
            }
        }

        /// <summary>
        /// Reads RestoreFileName and BackupCompareList when the command runs, so it acts on
        /// whatever the last CompareBackup left there.
        /// </summary>
        public ICommand RestoreSelectedValuesCmd
        {
            get
            {
                if (_restoreSelectedValuesCmd == null)
                {
                    _restoreSelectedValuesCmd = new RelayCommand
                        (
                            param => Files.RestoreParamList(RestoreFileName, CommResources.BackupCompareList, "Restore")
                        );
                }

                return _restoreSelectedValuesCmd;
            }
        }

        public ICommand CancelCmd
        {
            get
            {
                if (_cancelCmd == null)
                {
                    _cancelCmd = new RelayCommand(param => Cancel());
                }

                return _cancelCmd;
            }
        }

        /// <summary>
        /// Only swaps the panels back; BackupCompareList and RestoreFileName are kept until the
        /// next compare.
        /// </summary>
        private void Cancel()
        {
            CommResources.BackupCompareListVisibility = Visibility.Collapsed;
            CommResources.BackupListVisibility = Visibility.Visible;
        }

        public ICommand RestoreBackupCmd
        {
            get
            {
                if (_restoreBackupCmd == null)
                {
                    _restoreBackupCmd = new RelayCommand
                        (
                            param => Files.OpenBackupFile()
                        );
                }

                return _restoreBackupCmd;
            }
        }

        /// <summary>
        /// BackupSelected is read when the command executes, not when the command is created.
        /// </summary>
        public ICommand DeleteBackupCmd
        {
            get
            {
                if (_deleteBackupCmd == null)
                {
                    _deleteBackupCmd = new RelayCommand
                        (
                            param => Files.DeleteBackupFile(CommonResources.Instance.BackupSelected)
                        );
                }

                return _deleteBackupCmd;
            }
        }

        public ICommand ExportBackupCmd
        {
            get
            {
                if (_exportBackupCmd == null)
                {
                    _exportBackupCmd = new RelayCommand
                        (
                            param => Files.ExportBackup()
                        );
                }

                return _exportBackupCmd;
            }
        }

        public ICommand ImportBackupCmd
        {
            get
            {
                if (_importBackupCmd == null)
                {
                    _importBackupCmd = new RelayCommand
                        (
                            param => Files.ImportBackup()
                        );
                }

                return _importBackupCmd;
            }
        }
    }
}
