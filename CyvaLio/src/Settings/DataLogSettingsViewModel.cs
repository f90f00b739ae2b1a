/*
 * Backs the data-log settings window. The constructor copies the user's export count from the
 * CommonResources singleton into LogsToExport and clears the shared DataChanged flag. The save
 * command hands off to CommonResources, and a second command opens the folders-and-files window.
 * The remaining properties only return singleton instances, so the window can reach shared device,
 * connection and UI state through this one object.
 */
using CyvaLio.Modbus;
using CyvaLio.Utility;
using PelneTia;
using System.Windows;
using System.Windows.Input;
using UniversalConnect.Memory;

namespace CyvaLio
{
    /// <summary>
    /// View Model for the MC608 DataLog Settings window
    /// </summary>
    public class DataLogSettingsViewModel : ObservableObject
    {
        #region Fields
        ICommand? _saveCfgFiles;
        ICommand? _openFolderSettings;
        /// <summary>
        /// Holds the last folders window created here, so FolderSettings can tell whether one is
        /// still open.
        /// </summary>
        Window? FoldersWin;  // Window Folders and Files Settings

        /// <summary>
        /// Local change flag, separate from CommResources.DataChanged. Nothing in this class
        /// changes it except through the DataChanged setter.
        /// </summary>
        bool _dataChanged;
        uint _logsToExport;

        #endregion

        #region Constructor
        public DataLogSettingsViewModel()
        {
            LogsToExport = CommResources.LogsToExportUser;
            // Resets the flag held by CommonResources, not this view model's own DataChanged
            // property.
            CommResources.DataChanged = false;
        }

        #endregion

        #region Commands
        public ICommand SaveCfgFiles
        {
            get
            {
                if (_saveCfgFiles == null)
                {
                    // Created on first read and cached. It passes no value from this view model,
                    // so the save works only from state already held in CommonResources.
                    _saveCfgFiles = new RelayCommand(param => this.CommResources.SaveCfgFilesCmd());
                }

                return _saveCfgFiles;
            }
        }
        public ICommand OpenFolderSettings
        {
            get
            {
                if (_openFolderSettings == null)
                {
                    _openFolderSettings = new RelayCommand(param => this.FolderSettings());
                }

                return _openFolderSettings;
            }
        }
        /// <summary>
        /// Keeps at most one folders window open from this view model. A new window is created when
        /// none exists or when the previous one is no longer loaded, as after it has been closed.
        /// While the previous window is still loaded, the call does nothing.
        /// </summary>
        private void FolderSettings()
        {
            if (FoldersWin == null)
            {
                FoldersWin = new FoldersWindow();
                FoldersWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FoldersWin.Show();
            }
            else if (!FoldersWin.IsLoaded)
            {
                FoldersWin = new FoldersWindow();
                FoldersWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FoldersWin.Show();
            }
        }

        #endregion

        #region Properties

        public bool DataChanged
        {
            get { return _dataChanged; }
            set
            {
                if (value != _dataChanged)
                {
                    _dataChanged = value;
                    OnPropertyChanged("DataChanged");
                }
            }
        }
        /// <summary>
        /// The setter raises change notification only when the value differs, and it does not touch
        /// DataChanged.
        /// </summary>
        public uint LogsToExport
        {
            get { return _logsToExport; }
            set
            {
                if (value != _logsToExport)
                {
                    _logsToExport = value;
                    OnPropertyChanged("LogsToExport");
                }
            }
        }
        /// <summary>
        /// Each of these returns the shared Instance on every read, so the view model keeps no
        /// reference of its own.
        /// </summary>
        public SkinData ActiveSkin { get { return SkinData.Instance; } }
        public DatalogManager DataManager { get { return DatalogManager.Instance; } }
        public UIElements UserInterface { get { return UIElements.Instance; } }
        public WaitDialogParams WaitDialogParams { get { return WaitDialogParams.Instance; } }
        public CommonResources CommResources { get { return CommonResources.Instance; } }
        public ReadOnlyParameters DeviceMeasures { get { return ReadOnlyParameters.Instance; } }
        public Parameters DeviceParameters { get { return Parameters.Instance; } }
        public CommandDialogParams CommandDialogParams { get { return CommandDialogParams.Instance; } }
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }
        public MC608 MC608_Device { get { return MC608.Instance; } }

        #endregion
    }
}
