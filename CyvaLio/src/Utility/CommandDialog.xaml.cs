using System.Windows;
using CyvaLio.ViewModels;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Shows the command set in CommandDialogParams: OK sends it, Cancel stops it, Close ends the
    /// dialog (and, in Start mode, resumes the polling of the device).
    /// </summary>
    public partial class CommandDialog : Window
    {
        public enum OnclosingMode
        {
            None = 0,
            Start = 1,
            /// <summary>The device's board restarts after the change: the Bluetooth link is made again.</summary>
            RestartBT = 2
        }
        OnclosingMode Mode;

        public CommandDialog(OnclosingMode _mode)
        {
            InitializeComponent();
            Mode = _mode;
            DataContext = new CommandDialogViewModel();
            Closed += (s, e) => CommandDialogParams.Instance.Reset();
        }

        private async void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Mode == OnclosingMode.Start)
                ConnectionManager.Instance.Start();
            Close();
            if (Mode == OnclosingMode.RestartBT)
            {
                await ConnectionManager.Instance.CloseBluetoothConnection(ConnectionManager.DisconnectionMode.Normal);
                ConnectionManager.Instance.ToggleConnection();
            }
        }
    }
}
