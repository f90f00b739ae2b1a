/*
 * Opens the settings window, binds it to a new SettingsViewModel, and lets four buttons each open
 * one child window: connection, environment, files and folders. Each handler keeps its child in a
 * field and creates a new window only when the field is null or the earlier window is no longer
 * loaded. So at most one of each child exists at a time. Children are shown modeless, owned by
 * this window and centred on it.
 */
using CyvaLio.ViewModels;
using System.Windows;

namespace CyvaLio
{
    /// <summary>
    /// Logica di interazione per SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// One reference per child window, null until the matching button is first clicked. A
        /// reference is kept after its window closes, so the handlers also check IsLoaded.
        /// </summary>
        private Window ConnectionWin;
        private Window EnviromentWin;
        private Window FilesWin;
        private Window FoldersWin;
        public SettingsWindow()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this view model, and each SettingsWindow gets
            // its own instance.
            DataContext = new SettingsViewModel();
        }

        //****************************** Open Connection Window
        private void OpenConnection_Click(object sender, RoutedEventArgs e)
        {
            // While the earlier window is still loaded, a click does nothing; it neither activates
            // it nor brings it to the front.
            if (ConnectionWin == null)
            {
                ConnectionWin = new ConnectionWindow();
                // Owner must be set before Show for CenterOwner to take effect. Owned windows also
                // stay above this window and close with it.
                ConnectionWin.Owner = (Window)this;
                ConnectionWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ConnectionWin.Show();
            }
            else
            {
                if (!ConnectionWin.IsLoaded)
                {
                    // A closed Window cannot be shown again, so a fresh instance replaces the
                    // stale reference.
                    ConnectionWin = new ConnectionWindow();
                    ConnectionWin.Owner = (Window)this;
                    ConnectionWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    ConnectionWin.Show();
                }
            }
        }

        //****************************** Open Enviroment Window
        private void OpenEnviroment_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the connection handler, for the environment window.
            if (EnviromentWin == null)
            {
                EnviromentWin = new EnviromentWindow();
                EnviromentWin.Owner = (Window)this;
                EnviromentWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                EnviromentWin.Show();
            }
            else
            {
                if (!EnviromentWin.IsLoaded)
                {
                    EnviromentWin = new EnviromentWindow();
                    EnviromentWin.Owner = (Window)this;
                    EnviromentWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    EnviromentWin.Show();
                }
            }
        }

        //****************************** Open Files Window
        private void OpenFiles_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, for the files window.
            if (FilesWin == null)
            {
                FilesWin = new FilesWindow();
                FilesWin.Owner = (Window)this;
                FilesWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FilesWin.Show();
            }
            else
            {
                if (!FilesWin.IsLoaded)
                {
                    FilesWin = new FilesWindow();
                    FilesWin.Owner = (Window)this;
                    FilesWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    FilesWin.Show();
                }
            }
        }

        //****************************** Open Folders Window
        private void OpenFolders_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, for the folders window.
            if (FoldersWin == null)
            {
                FoldersWin = new FoldersWindow();
                FoldersWin.Owner = (Window)this;
                FoldersWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                FoldersWin.Show();
            }
            else
            {
                if (!FoldersWin.IsLoaded)
                {
                    FoldersWin = new FoldersWindow();
                    FoldersWin.Owner = (Window)this;
                    FoldersWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    FoldersWin.Show();
                }
            }
        }
    }
}
