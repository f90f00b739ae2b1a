/*
 * Edits three zero-stability and offset limits as a local copy of values held by the
 * CommonResources singleton. The constructor loads them, and each setter marks DataChanged when a
 * value actually changes. The save command writes all three back, asks CommonResources to save its
 * configuration files and then clears the flag. Until SaveCfgFiles runs, edits live only in this
 * view model.
 */
using CyvaLio.Utility;
using PelneTia;
using System.Windows.Input;

namespace CyvaLio
{
    /// <summary>
    /// View Model for the MC608 Magic Settings window
    /// </summary>
    public class MagicSettingsViewModel : ObservableObject
    {
        #region Fields

        byte _zeroStabilitySNumber;
        float _zeroStabilityDevMax;
        float _offsetMax;

        ICommand? _saveCfgFiles;

        bool _dataChanged;

        #endregion

        #region Constructor
        public MagicSettingsViewModel()
        {
            ZeroStabilitySNumber = CommResources.ZeroStabilitySNumber;
            ZeroStabilityDevMax = CommResources.ZeroStabilityDevMax;
            OffsetMax = CommResources.OffsetMax;
            // The assignments above go through the setters, so any loaded value that differs from
            // the field default has already set DataChanged to true. This reset makes the window
            // open unchanged; for example, loading an OffsetMax of 2.5 over the field's 0 flags a
            // change.
            DataChanged = false;
        }

        #endregion

        #region Properties
        public byte ZeroStabilitySNumber
        {
            get { return _zeroStabilitySNumber; }
            set
            {
                if (value != _zeroStabilitySNumber)
                {
                    _zeroStabilitySNumber = value;
                    DataChanged = true;
                    OnPropertyChanged("ZeroStabilitySNumber");
                }
            }
        }
        public float ZeroStabilityDevMax
        {
            get { return _zeroStabilityDevMax; }
            set
            {
                // Exact float comparison: any difference, however small, counts as a change and
                // sets DataChanged.
                if (value != _zeroStabilityDevMax)
                {
                    _zeroStabilityDevMax = value;
                    DataChanged = true;
                    OnPropertyChanged("ZeroStabilityDevMax");
                }
            }
        }
        public float OffsetMax
        {
            get { return _offsetMax; }
            set
            {
                if (value != _offsetMax)
                {
                    _offsetMax = value;
                    DataChanged = true;
                    OnPropertyChanged("OffsetMax");
                }
            }
        }


        #endregion

        #region Commands
        public ICommand SaveCfgFiles
        {
            get
            {
                if (_saveCfgFiles == null)
                {
                    // Cached on first read; each execution runs SaveMagicCfg.
                    _saveCfgFiles = new RelayCommand(param => this.SaveMagicCfg());
                }

                return _saveCfgFiles;
            }
        }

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
        /// The three values are copied back before SaveCfgFilesCmd so the save sees the edited
        /// values. DataChanged is cleared only after that call returns.
        /// </summary>
        private void SaveMagicCfg()
        {
            CommResources.ZeroStabilitySNumber = ZeroStabilitySNumber;
            CommResources.ZeroStabilityDevMax = ZeroStabilityDevMax;
            CommResources.OffsetMax = OffsetMax;
            CommResources.SaveCfgFilesCmd();

            DataChanged = false;
        }

        #endregion
        /// <summary>
        /// Read from the singleton on each access.
        /// </summary>
        public CommonResources CommResources { get { return CommonResources.Instance; } }
        public SkinData ActiveSkin { get { return SkinData.Instance; } }

    }
}
