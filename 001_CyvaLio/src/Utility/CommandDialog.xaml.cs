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
            Start = 1
        }
        OnclosingMode Mode;

        public CommandDialog(OnclosingMode _mode)
        {
            InitializeComponent();
            Mode = _mode;
            DataContext = new CommandDialogViewModel();
            Closed += (s, e) => CommandDialogParams.Instance.Reset();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Mode == OnclosingMode.Start)
                ConnectionManager.Instance.Start();
            Close();
        }
    }
}
