/*
 * Code-behind for the backup window. It copies the list selection, the connected-or-all view
 * choice and the filter text into the shared CommonResources state, and asks FileCfgManager to
 * reload or filter the backup list. Reset returns the buttons and panels to their starting state
 * when the window opens and again when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace CyvaLio
{
    /// <summary>
    /// Interaction logic for BackupWindow.xaml
    /// </summary>
    public partial class BackupWindow : Window
    {
        public BackupWindow()
        {
            InitializeComponent();
            // The connected-only view is selected as the default before the shared state is reset
            // and the view model is attached.
            ViewConnectedSelect.IsChecked = true;
            Reset();

            DataContext = new BackupWindowViewModel();
            Closed += new EventHandler(BackupWindow_Closed);
        }

        void BackupWindow_Closed(object sender, EventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Clears the selection, disables restore, export, delete and compare, and shows the backup
        /// list instead of the compare list. This state lives in the CommonResources singleton, so
        /// without the reset a new window would start from the previous window's state.
        /// </summary>
        private void Reset()
        {
            CommonResources.Instance.BackupSelected = null;
            CommonResources.Instance.RestoreBtnIsEnabled = false;
            CommonResources.Instance.ExportBtnIsEnabled = false;
            CommonResources.Instance.DeleteBtnIsEnabled = false;
            CommonResources.Instance.CompareBtnIsEnabled = false;
            CommonResources.Instance.BackupListVisibility = Visibility.Visible;
            CommonResources.Instance.BackupCompareListVisibility = Visibility.Collapsed;
            
        }

        private void BackupDataList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // If the selected item is not a BackupFile, the cast throws before the assignment,
                // so BackupSelected keeps its previous value.
                CommonResources.Instance.BackupSelected = (CommonResources.BackupFile)BackupDataList.SelectedItem;
            }
            catch { }
           
            
        }

        private void ViewConnectedSelect_Checked(object sender, RoutedEventArgs e)
        {
            // The filter flag and filter box visibility are set before LoadBackupList runs. The
            // all-backups handler below does the same with the opposite values.
            CommonResources.Instance.BackupFilterSelect = false;
            CommonResources.Instance.FilterVisibility = Visibility.Hidden;
            CyvaLio.Utility.FileCfgManager.Instance.LoadBackupList();  

        }

        private void ViewAllSelect_Checked(object sender, RoutedEventArgs e)
        {
            CommonResources.Instance.BackupFilterSelect = true;
            CommonResources.Instance.FilterVisibility = Visibility.Visible;
            CyvaLio.Utility.FileCfgManager.Instance.LoadBackupList(); 
        }

        private void BackupFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // BackupListFilterExec takes no argument, so the text is handed over through
            // BackupListFilter first.
            CommonResources.Instance.BackupListFilter = BackupFilterBox.Text;
            CommonResources.Instance.BackupListFilterExec();

        }
    }
}
