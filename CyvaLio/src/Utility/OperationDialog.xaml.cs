/*
 * Shows a WPF dialog whose closing mode is fixed when it is constructed. Clicking the close button
 * in Start mode starts ConnectionManager.Instance before closing, while None just closes. Every
 * close, however it happens, raises Closed, which resets OperationDialogParams.Instance.
 */
using System.Windows;

using CyvaLio.ViewModels;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Logica di interazione per OperationDialog.xaml
    /// </summary>
    public partial class OperationDialog : Window
    {
        public enum OnclosingMode
        {
            None = 0,
            Start =1
        }
        OnclosingMode Mode;
        public OperationDialog(OnclosingMode _mode)
        {
            InitializeComponent();

            this.Mode = _mode;

            DataContext = new OperationDialogViewModel();
            this.Closed += OperationDialog_Closed;
        }

        private void OperationDialog_Closed(object sender, System.EventArgs e)
        {
            OperationDialogParams.Instance.Reset();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Only this button starts the connection, so closing the window any other way still
            // resets the parameters but never calls Start.
            if (this.Mode == OnclosingMode.Start)
            {
                this.Connection.Start();
            }
            this.Close();
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

    }
}
