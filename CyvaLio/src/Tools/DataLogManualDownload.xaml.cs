/*
 * Code-behind for the manual data log download window. It creates a DataLogManualDownloadViewModel
 * as the binding source and reacts to text edits in the log number box by flipping shared
 * CommonResources flags. The import button only raises UIElements.ImportLogFile for other code to
 * act on. When the window closes and the main interface is on, communication is restarted: the
 * Modbus timer for Modbus connections, otherwise ConnectionManager.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Logica di interazione per DataLogManualDownload.xaml
    /// </summary>
    public partial class DataLogManualDownload : Window
    {
        public DataLogManualDownload()
        {
            InitializeComponent();

            this.DataContext = new DataLogManualDownloadViewModel();
            this.Closed += DataLogManualDownload_Closed;
        }


        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The view model constructor clears ManualDownloadOk, so the first text change after
        /// opening only sets it to true. Each later edit disables the download row and enables the
        /// confirmation of the new log number until SaveRowToAdd runs again.
        /// </summary>
        private void LogNumbersTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(CommonResources.Instance.ManualDownloadOk == true)
            {
                CommonResources.Instance.DownloadRowEnabled = false;
                CommonResources.Instance.ConfirmChangeLogNumberEnabled = true;
            }else
            {
                CommonResources.Instance.ManualDownloadOk = true;
            }
        }

        /// <summary>
        /// Reverses the one-shot mode the view model switches to when it asks for page info, and
        /// only when the main interface is on.
        /// </summary>
        private void DataLogManualDownload_Closed(object sender, EventArgs e)
        {
            if(UserInterface.MainUserInterfaceOn == true)
            {
                if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Modbus)
                {
                    Connection.MBWorkingTimerStart();
                }
                else
                {
                    Connection.Start();
                }
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            UIElements.Instance.ImportLogFile = true;
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }
    }
}
