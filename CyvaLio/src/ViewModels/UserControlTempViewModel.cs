/*
 * Opens the Magic tool window from MAGicCmd. It creates and shows a new window when none has been
 * opened yet or when the last one is no longer loaded, and does nothing while that window is still
 * loaded. The other properties pass shared singleton instances on to the view.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyvaLio.ViewModels
{
    class UserControlTempViewModel : ObservableObject
    {
        #region ********* POPUP MAGIC ***********

        private System.Windows.Input.ICommand _magicCmd;
        private System.Windows.Window MAGicWin;

        public PelneTia.SkinData ActiveSkin { get { return PelneTia.SkinData.Instance; } }

        public UniversalConnect.Memory.Parameters DeviceParameters { get { return UniversalConnect.Memory.Parameters.Instance; } }

        public CommonResources CommResources { get { return CommonResources.Instance; } }

        public PelneTia.ReadOnlyParameters DeviceMeasures { get { return PelneTia.ReadOnlyParameters.Instance; } }

        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }

        #region COMMANDS

        public System.Windows.Input.ICommand MAGicCmd
        {
            get
            {
                // Created on first access; every later read returns the same command.
                if (_magicCmd == null)
                    _magicCmd = new RelayCommand(param => OpenMagicWindow());

                return _magicCmd;
            }
        }
        #endregion COMMANDS

        private void OpenMagicWindow()
        {
            // A closed WPF Window cannot be shown again, so once the window has been closed
            // (IsLoaded false) a new one is created instead of reusing the old one.
            if (MAGicWin == null)
            {
                MAGicWin = new Tools.Magic();
                MAGicWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                MAGicWin.Show();
            }
            else if (!MAGicWin.IsLoaded)
            {
                MAGicWin = new Tools.Magic();
                MAGicWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                MAGicWin.Show();
            }
        }

        #endregion  ***** POPUP MAGIC *****
    }
}
