/*
 * Hosts the application's main shell: a side menu swaps one page at a time into GridMain, and
 * top-menu buttons open tool windows owned by this one. The constructor prepares measure bundles,
 * loads saved settings into the localizer and shared CommonResources, creates the main pages and
 * shows Home before the view model is attached. Pages and windows are kept in fields so switching
 * back reuses them; a window is rebuilt only when none exists yet or the stored one is no longer
 * loaded. Two shared singletons, UIElements and CommonResources, carry the header text, snackbar
 * messages and communication settings between this window and the rest of the program.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Threading.Tasks;
using CyvaLio.ViewModels;
using CyvaLio.Utility;
using CyvaLio.Properties;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;
using CyvaLio.Tools;
using System.IO.Compression;
using System.IO;

namespace CyvaLio
{
    public partial class MainWindow : Window
    {

        #region UserControlsInit
        /// <summary>
        /// Pages kept for the window's lifetime so their state survives menu switches; Home, Graph,
        /// DataLog, Events, Configuration, FWUpdate and FieldVerificator are built at startup,
        /// while Temp, Gsm and Factory wait until first selected.
        /// </summary>
        UserControl uscHome;
        UserControl uscGraph;         
        UserControl uscDataLog;       
        UserControl uscEvents;      
        UserControl uscConfiguration;
        UserControl uscFWUpdate;
        UserControl uscGsm;
        UserControl uscFactory;
        UserControl uscTemp;
        UserControl uscFieldVerificator;

        /// <summary>
        /// Last instance of each tool window, used to stop a second copy opening while one is still
        /// loaded.
        /// </summary>
        Window SettingsWin;
        Window UserLevelWin;
        Window ToolsMenuWin;
        Window ChangePwd;
        Window ClockSet;
        Window AdvancedTools;
        Window InfoMenuWin;
        Window Calculator;
        Window MigrationTool;
        Window EditTagTool;
        #endregion

        public MainWindow()
        {
            // The measure bundles are made before the pages subscribe to their variables.
            PelneTia.ReadOnlyParameters.Instance.InitMeasureBundles();
            // Builds the named XAML elements such as GridMain and GridMenu, which every later step
            // touches.
            InitializeComponent();
            // Runs before InitInterface so the localizer culture is set before any page is built
            // and before the first header is read.
            InitializeSettings();

            // Dragging the menu bar moves the whole window.
            GridMenu.MouseDown += (s, e) => DragMove();

            // Shows the Home page, so its header is set to the home title just after.
            InitInterface();
            // Gives the field verificator a factory, so each report request gets a new
            // ReportPrinter.
            FieldVerificator.SharedControls.Instance.ReportViewer = () => new FieldVerificatorTools.ReportPrinter();
            UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("mainTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
            
            // Subscribed before DataContext is set, so messages raised while the view model starts
            // up already reach the snackbar.
            UserInterface.PropertyChanged += Instance_PropertyChanged;
            DataContext = new MainWindowViewModel();
        }

        /// <summary>
        /// Reacts to UIElements property changes by name; any other property name is ignored.
        /// </summary>
        private void Instance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UserInterfaceOn":
                    if (UserInterface.UserInterfaceOn)
                    {
                        // Dropping the GSM and Factory pages makes ListViewMenu_SelectionChanged
                        // build fresh ones the next time those items are picked, instead of
                        // reusing pages made in an earlier state.
                        uscGsm = null;
                        uscFactory = null;
                    }
                    break;

                case "SystemMessage":
                    if (UserInterface.SystemMessage != null)
                    {
                        // The snackbar may not have a queue; in that case the message is dropped
                        // without error.
                        var queue = SystemMessageSnackBar.MessageQueue;
                        if (queue != null)
                        {
                            // Copied into a local so the task enqueues the message current at this
                            // event, even if SystemMessage changes before the task runs.
                            var message = UserInterface.SystemMessage;
                            // The enqueue runs on a background task rather than inline in this
                            // handler.
                            Task.Factory.StartNew(() => queue.Enqueue(message));
                        }
                    }
                    break;

                default:
                    break;
            }            
        }

        /// <summary>
        /// Creates only pages that are still null, so calling it again does not replace pages
        /// already built.
        /// </summary>
        private void InitInterface()
        {
            if(uscHome is null) { uscHome = new UserControlHome(); }
            if (uscGraph is null) { uscGraph = new UserControlGraph(); }
            if (uscDataLog is null) { uscDataLog = new UserControlDataLog(); }
            if (uscEvents is null) { uscEvents = new UserControlEvents(); }
            if (uscConfiguration is null) { uscConfiguration = new UserControlConfiguration(); }
            // Clears the flag right after the configuration page is built, so the first visit to
            // Config reuses this instance rather than building another.
            UserInterface.uscConfigurationChanged = false;
            if (uscFWUpdate is null) { uscFWUpdate = new UserControlFWUpdate(); }
            if (uscFieldVerificator is null) { uscFieldVerificator = new FieldVerificator.MainPage(); }

            // Home is the page shown at startup; nothing else is added here.
            GridMain.Children.Add(uscHome);
        }

        /// <summary>
        /// Moves saved user settings into the localizer, the verificator and CommonResources, then
        /// saves them back.
        /// </summary>
        private void InitializeSettings()
        {
            Settings.Default.Reload();
            // "IVL" is the three-letter name of the invariant culture; when the saved culture is
            // still invariant and the system culture has a translation, the system culture is
            // adopted. Example: saved invariant, system culture German with German resources
            // present, so German is stored and used; without German resources the invariant
            // culture stays.
            if (Settings.Default.CurrentCulture.ThreeLetterWindowsLanguageName == "IVL" && LocalizeDictionary.Instance.MergedAvailableCultures.Contains(System.Globalization.CultureInfo.CurrentCulture))
            {
                Settings.Default.CurrentCulture = System.Globalization.CultureInfo.CurrentCulture;
            }
            LocalizeDictionary.Instance.Culture = Settings.Default.CurrentCulture;
            // The verificator menu entry is shown only when EnableVerificator is set; otherwise it
            // is collapsed, not just hidden, so it takes no space.
            if (Settings.Default.EnableVerificator) FieldVerificator.SharedControls.Instance.VerificatorVisibility = Visibility.Visible;
            else FieldVerificator.SharedControls.Instance.VerificatorVisibility = Visibility.Collapsed;
            // GSM and logging options are copied into CommResources once here; later changes to
            // Settings do not reach CommResources through this method.
            CommResources.GSM_ViewConnectionSelected = Settings.Default.GSM_ViewConnectionSelected;
            CommResources.GSM_ViewAllSelected = Settings.Default.GSM_ViewAllSelected;
            CommResources.GSM_LastEventDownloaded = Settings.Default.GSM_LastEventDownloaded;
            CommResources.SaveBrokenRows = Settings.Default.SaveBrokenRows;
            CommResources.GSM_CommRetry = Settings.Default.GSM_CommRetry;
            CommResources.GSM_ReadTimeout = Settings.Default.GSM_ReadTimeout;
            CommResources.GSM_BoardWakeupDelay = Settings.Default.GSM_BoardWakeupDelay;
            CommResources.GSM_PingRetry = Settings.Default.GSM_PingRetry;
            // Saving keeps a culture adopted above, so the next start skips the invariant check.
            Settings.Default.Save();
        }

        #region Top Menu

        /// <summary>
        /// The open and close buttons swap visibility, so only one of them is shown at a time.
        /// </summary>
        private void ButtonOpenMenu_Click(object sender, RoutedEventArgs e)
        {
            // open menu
            ButtonCloseMenu.Visibility = Visibility.Visible;
            ButtonOpenMenu.Visibility = Visibility.Collapsed;
        }

        private void ButtonCloseMenu_Click(object sender, RoutedEventArgs e)
        {
            //close menu
            ButtonCloseMenu.Visibility = Visibility.Collapsed;
            ButtonOpenMenu.Visibility = Visibility.Visible;
        }
        #endregion

        private void ListViewMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //binding user control
            if (!(((ListView)sender).SelectedItem is ListViewItem)) return;
            // Clearing first keeps exactly one page in GridMain; each case adds one page back and
            // sets the matching header.
            GridMain.Children.Clear();
            // When nothing is selected the handler returns early and the current page stays
            // shown. The case labels must match the x:Name values in
            // the XAML; an unknown name falls through to the home page.
            switch (((ListViewItem)((ListView)sender).SelectedItem).Name)
            {
                case "ItemHome":
                    GridMain.Children.Add(uscHome);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("mainTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemGraph":
                    GridMain.Children.Add(uscGraph);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("graphTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemData":
                    GridMain.Children.Add(uscDataLog);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("datalogMainTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemEvents":
                    GridMain.Children.Add(uscEvents);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("eventsMainTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                // When another part of the program has flagged the configuration as changed, a new
                // page is built and the flag cleared; otherwise the earlier page and its state are
                // reused.
                case "ItemConfig":
                    if (UserInterface.uscConfigurationChanged)
                    {
                        uscConfiguration = new UserControlConfiguration();
                        UserInterface.uscConfigurationChanged = false;
                    }
                    GridMain.Children.Add(uscConfiguration);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("configTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemTemp":
                    // Built on first selection only; the Temp, Factory and Field Verificator
                    // headers are fixed English text, not localized.
                    if(uscTemp is null) { uscTemp = new UserControlTemp(); }
                    GridMain.Children.Add(uscTemp);
                    UserInterface.UserControlHeader = "All Parameters";
                    break;

                case "ItemUpdate":
                    GridMain.Children.Add(uscFWUpdate);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("updateTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemGsm":
                    // The GSM and Factory pages are rebuilt here after Instance_PropertyChanged
                    // sets them to null.
                    if (uscGsm is null) { uscGsm = new UserControlGSM(); }
                    GridMain.Children.Add(uscGsm);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("gsmMainTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemFactory":
                    if (uscFactory is null) { uscFactory = new UserControlFactory(); }
                    GridMain.Children.Add(uscFactory);
                    UserInterface.UserControlHeader = "Factory";
                    break;

                case "ItemFieldVerificator":
                    if (uscFieldVerificator is null) { uscFieldVerificator = new FieldVerificator.MainPage(); }
                    GridMain.Children.Add(uscFieldVerificator);
                    UserInterface.UserControlHeader = "Field Verificator";
                    break;

                default:
                    GridMain.Children.Add(uscHome);
                    UserInterface.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("mainTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;
            }                                            
        }

        /// <summary>
        /// Opens at most one settings window: the first click creates and shows it; later clicks do
        /// nothing while it is loaded and build a new one once it is not. The same pattern is used
        /// by the other tool-window handlers below.
        /// </summary>
        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            #region Settings Window
            if (SettingsWin is null)
            {
                SettingsWin = new SettingsWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                SettingsWin.Show();
                return;
            }

            // A loaded window is left as it is, so a further click does not bring it forward or
            // open a second copy.
            if(!SettingsWin.IsLoaded)
            {
                SettingsWin = new SettingsWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                SettingsWin.Show();
            }
            #endregion
        }

        /// <summary>
        /// Opens the user-level window under the same single-instance rule as the settings window.
        /// </summary>
        private void UserLevel_Click(object sender, RoutedEventArgs e)
        {
            #region UserLevel Window
            if (UserLevelWin is null)
            {
                UserLevelWin = new UserLevelWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                UserLevelWin.Show();
                return;
            }

            if (!UserLevelWin.IsLoaded)
            {
                UserLevelWin = new UserLevelWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                UserLevelWin.Show();
            }
            #endregion
        }

        /// <summary>
        /// Opens the tools window, again one instance at a time.
        /// </summary>
        private void ToolsMenu_Click(object sender, RoutedEventArgs e)
        {
            #region Tools Menu Window
            if (ToolsMenuWin is null)
            {
                ToolsMenuWin = new ToolsWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                ToolsMenuWin.Show();
                return;
            }

            if(!ToolsMenuWin.IsLoaded)
            {
                ToolsMenuWin = new ToolsWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                ToolsMenuWin.Show();
            }
            #endregion
        }

        /// <summary>
        /// Ends the whole application, closing the tool windows with it.
        /// </summary>
        private void CloseApp_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            #region Change Password Window
            if(ChangePwd is null)
            {
                // The false argument is passed to every ChangeDevicePassword built here, on first
                // use and on rebuild alike.
                ChangePwd = new ChangeDevicePassword(false)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                ChangePwd.Show();
                return;
            }

            if(!ChangePwd.IsLoaded)
            {
                ChangePwd = new ChangeDevicePassword(false)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                ChangePwd.Show();
            }
            #endregion
        }

        /// <summary>
        /// Opens the clock-setting window as a single instance.
        /// </summary>
        private void ClockSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            #region Clock Window
            if(ClockSet is null)
            {
                ClockSet = new ClockSettings
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                ClockSet.Show();
                return;
            }

            if(!ClockSet.IsLoaded)
            {
                ClockSet = new ClockSettings
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                ClockSet.Show();
            }
            #endregion
        }

        /// <summary>
        /// Opens the advanced tools window as a single instance.
        /// </summary>
        private void AdvancedToolsMenu_Click(object sender, RoutedEventArgs e)
        {
            #region AdvancedTools Window
            if(AdvancedTools is null)
            {
                AdvancedTools = new AdvancedToolsWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                AdvancedTools.Show();
                return;
            }

            if(!AdvancedTools.IsLoaded)
            {
                AdvancedTools = new AdvancedToolsWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                AdvancedTools.Show();
            }
            #endregion
        }

        /// <summary>
        /// Opens the info window as a single instance.
        /// </summary>
        private void InfoMenu_Click(object sender, RoutedEventArgs e)
        {
            #region Info Window
            if(InfoMenuWin is null)
            {
                InfoMenuWin = new InfoWindow()
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                InfoMenuWin.Show();
                return;
            }

            if(!InfoMenuWin.IsLoaded)
            {
                InfoMenuWin = new InfoWindow()
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                InfoMenuWin.Show();
            }
            #endregion
        }

        /// <summary>
        /// The help link opens through TryOpenUrl, so a failure to launch is ignored and the result
        /// is not checked.
        /// </summary>
        private void HelpMenu_Click(object sender, RoutedEventArgs e)
        {
            TryOpenUrl("https://youtu.be/F6PbvXesxTk");
        }

        /// <summary>
        /// Tries three ways to open a URL in order and returns true at the first that starts a
        /// process without throwing; an exception in any attempt only moves on to the next one.
        /// </summary>
        internal static Boolean TryOpenUrl(String p_url)
        {
            try
            {
                // Reads the command registered for opening http links for the current user; a
                // missing key or value gives null and skips this attempt.
                var p_value = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Classes\http\shell\open\command", "", null) as String;
                if (!String.IsNullOrEmpty(p_value))
                {
                    // The URL replaces the %1 placeholder in the registered command before it is
                    // started.
                    Process.Start(p_value.Replace("%1", p_url));
                    return true;
                }
            }
            catch { }

            try
            {
                // Second attempt: hand the URL itself to Process.Start.
                Process.Start(p_url);
                return true;
            }
            catch { }

            try
            {
                // Last attempt: pass the URL, wrapped in quotes, to explorer.exe; if
                // GetWindowsPath finds no explorer.exe it returns null, Process.Start throws, and
                // the catch leads to false.
                var p_path = GetWindowsPath("explorer.exe");
                var p_prms = @"""" + p_url + @"""";
                Process.Start(p_path, p_prms);
                return true;
            }
            catch { }

            // Reached only when all three attempts threw or the first was skipped and the other
            // two threw.
            return false;
        }

        /// <summary>
        /// Finds a file in the Windows folder by trying three sources for that folder and returns
        /// the full path of the first copy that exists, or null.
        /// </summary>
        internal static String GetWindowsPath(String p_fileName)
        {
            String p_path = null;

            // i = 0 reads SystemRoot, i = 1 reads windir, i = 2 takes the parent of the System
            // folder; an exception in one source only moves to the next. Example: SystemRoot
            // "C:\Windows" gives "C:\Windows\explorer.exe", returned at once if that file exists.
            for (var i = 0; i < 3; i++)
                try
                {
                    if (i == 0) p_path = System.Environment.GetEnvironmentVariable("SystemRoot");
                    else if (i == 1) p_path = System.Environment.GetEnvironmentVariable("windir");
                    else if (i == 2) p_path = System.IO.Directory.GetParent(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System)).FullName;

                    // An unset variable gives null and that source is skipped.
                    if (p_path != null)
                    {
                        p_path = System.IO.Path.Combine(p_path, p_fileName);
                        if (System.IO.File.Exists(p_path))
                            return p_path;
                    }
                }
                catch { }

            // None of the three sources held the file.
            return null;
        }

        /// <summary>
        /// Same single-instance pattern, but the window is kept in CommonResources.ChangeDevice
        /// rather than in a field here, so other code sharing that singleton sees the same
        /// instance.
        /// </summary>
        private void ChangeDeviceNameBtn_Click(object sender, RoutedEventArgs e)
        {
            #region Change device name window
            if (CommResources.ChangeDevice is null)
            {
                CommResources.ChangeDevice = new ChangeDeviceNameWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                CommResources.ChangeDevice.Show();
                return;
            }
            
            if (!CommResources.ChangeDevice.IsLoaded)
            {
                CommResources.ChangeDevice = new ChangeDeviceNameWindow
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                CommResources.ChangeDevice.Show();
            }

            #endregion
        }

        private void CalculatorMenu_Click(object sender, RoutedEventArgs e)
        {
            #region Unit Converter
            if (Calculator is null)
            {
                Calculator = new ConverterCalculator
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                Calculator.Show();
                return;
            }

            if(!Calculator.IsLoaded)
            {
                Calculator = new ConverterCalculator
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                Calculator.Show();
            }
            #endregion
        }

        private void MigrationToolMenu_Click(object sender, RoutedEventArgs e)
        {
            #region Migration Tool Window
            if(MigrationTool is null)
            {
                MigrationTool = new DatabaseMigrationTool
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                MigrationTool.Show();
                return;
            }

            if(!MigrationTool.IsLoaded)
            {
                MigrationTool = new DatabaseMigrationTool
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                MigrationTool.Show();
            }
            #endregion
        }

        /// <summary>
        /// Prepares the device record for the tag editor, then opens the editor under the
        /// single-instance rule.
        /// </summary>
        private void EditTagCmd_Click(object sender, RoutedEventArgs e)
        {
            #region Edit device tag window
            // The record is replaced on every click, even when the editor is already open and no
            // new window is built.
            CommResources.DataLogsSelectedDevice = new DatabaseDeviceInfo();
            CommResources.DataLogsSelectedDevice.Tag = CommResources.DeviceTag;
            // With Modbus running, the IDs come from the live MC608 instance; otherwise from the
            // values held in UIElements.
            if (Connection.ModbusRunning)
            {
                CommResources.DataLogsSelectedDevice.SensorID = Modbus.MC608.Instance.SensorId.ValAsString;
                CommResources.DataLogsSelectedDevice.ConverterID = Modbus.MC608.Instance.ConverterID.ValAsString;
            }
            else
            {
                CommResources.DataLogsSelectedDevice.SensorID = UserInterface.SensorId.ValAsString;
                CommResources.DataLogsSelectedDevice.ConverterID = UserInterface.ConverterId.ValAsString;
            }

            if(EditTagTool is null)
            {
                EditTagTool = new ChangeDeviceTag
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                EditTagTool.Show();
                return;
            }

            if(!EditTagTool.IsLoaded)
            {
                EditTagTool = new ChangeDeviceTag
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                EditTagTool.Show();
            }
            #endregion
        }



        #region Shortcuts for Common and UI resources
        /// <summary>
        /// Each read returns the current CommonResources singleton; the window keeps no copy of its
        /// own.
        /// </summary>
        public CommonResources CommResources
        {
            get
            {
                return CommonResources.Instance;
            }
        }

        /// <summary>
        /// Each read returns the UIElements singleton, which holds the header, the snackbar message
        /// and the configuration-changed flag used above.
        /// </summary>
        public UIElements UserInterface
        {
            get 
            {
                return UIElements.Instance;
            }
        }
        #endregion

        /// <summary>
        /// Gives EditTagCmd_Click the shared connection state to check whether Modbus is running.
        /// </summary>
        public ConnectionManager Connection
        {
            get
            {
                return ConnectionManager.Instance;
            }
        }
    }
}
