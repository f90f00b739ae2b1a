/*
 * Main window that restores the saved UI culture, builds the page controls and shows one page at a
 * time in GridMain as the menu selection changes. Each page change also updates the shared header
 * text on UIElements.Instance. Page controls are kept in fields and reused, so a page keeps its
 * state when the user returns to it. Menu buttons open secondary windows owned by this one; each
 * is kept in a field and replaced only when the previous one is no longer loaded. The view model
 * becomes the DataContext at the end of construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MaterialDesignThemes.Wpf;
using WPFLocalizeExtension.Engine;
using CyvaLio.Properties;
using CyvaLio.ViewModels;

namespace CyvaLio
{
    public partial class MainWindowLight : Window
    {
        /// <summary>
        /// Page controls swapped into GridMain. InitInterface creates the first five up front;
        /// uscGsm, uscFactory and uscTemp are created on their first menu selection.
        /// </summary>
        private UserControl uscHome;
        private UserControl uscGraph;
        private UserControl uscDataLog;
        private UserControl uscConfiguration;
        private UserControl uscFWUpdate;
        private UserControl uscGsm;
        private UserControl uscFactory;
        private UserControl uscTemp;
        /// <summary>
        /// Secondary windows, each kept so that a repeated click does not open a duplicate while
        /// the earlier one is still loaded.
        /// </summary>
        private Window SettingsWin;
        private Window UserLevelWin;
        private Window ToolsMenuWin;
        private Window ChangePwd;
        private Window ClockSet;
        private Window AdvancedTools;
        private Window InfoMenuWin;

        public MainWindowLight()
        {
            InitializeComponent();
            // Runs before InitInterface and the header lookup, so the page controls and the header
            // text use the culture restored from settings.
            InitializeSettings();
            ((UIElement)GridMenu).MouseDown += delegate { base.DragMove(); };
            // Shows the Home page first; ListViewMenu_SelectionChanged handles every later page
            // change.
            InitInterface();
            // Header for Home, matching the page InitInterface just placed in GridMain.
            UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("mainTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
            base.DataContext = new MainWindowViewModel();
        }

        private void InitInterface()
        {
            // The null checks make a repeated call reuse the existing controls instead of
            // replacing them.
            if (uscHome == null)
            {
                uscHome = new UserControlHomeLight();
            }

            if (uscGraph == null)
            {
                uscGraph = new UserControlGraph();
            }

            if (uscDataLog == null)
            {
                uscDataLog = new UserControlDataLog();
            }

            if (uscConfiguration == null)
            {
                uscConfiguration = new UserControlConfiguration();
            }

            if (uscFWUpdate == null)
            {
                uscFWUpdate = new UserControlFWUpdate();
            }

            // Only Home is attached at start; the other pages are added when selected in the menu.
            GridMain.Children.Add(uscHome);
        }

        private void InitializeSettings()
        {
            // Reload reads the stored values again, discarding unsaved in-memory changes before
            // the culture is checked.
            Settings.Default.Reload();
            // first time usage. default = current locale.
            if (Settings.Default.CurrentCulture.ThreeLetterWindowsLanguageName == "IVL" &&
                LocalizeDictionary.Instance.MergedAvailableCultures.Contains(System.Globalization.CultureInfo.CurrentCulture))
            {
                // A stored culture whose three-letter Windows name is IVL, as the invariant
                // culture's is, counts as never chosen. The OS culture is adopted only if the
                // localization resources offer it. For example, OS culture de-DE is stored when it
                // is in MergedAvailableCultures; otherwise the stored value stays as it was.
                Settings.Default.CurrentCulture = System.Globalization.CultureInfo.CurrentCulture;
            }
            // Applied to the localization engine even when unchanged, so localized text follows
            // the saved choice from the start.
            LocalizeDictionary.Instance.Culture = Settings.Default.CurrentCulture;
            // Persists an adopted OS culture, so the first-use branch is skipped on later starts.
            Settings.Default.Save();
        }

        private void ButtonOpenMenu_Click(object sender, RoutedEventArgs e)
        {
			// The two buttons swap visibility so that exactly one is shown; ButtonCloseMenu_Click
			// does the reverse.
			ButtonCloseMenu.Visibility = Visibility.Visible;
            ButtonOpenMenu.Visibility = Visibility.Collapsed;
        }

        private void ButtonCloseMenu_Click(object sender, RoutedEventArgs e)
        {
			ButtonCloseMenu.Visibility = Visibility.Collapsed;
            ButtonOpenMenu.Visibility = Visibility.Visible;
        }

        private void ListViewMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(((ListView)sender).SelectedItem is ListViewItem)) return;
            // Clearing first is required because the pages are reused instances. A UIElement can
            // have only one visual parent, so adding a page that is still attached to GridMain
            // would throw.
            GridMain.Children.Clear();

            // The sender is always ListViewMenu; a cleared selection has returned above and the
            // current page stays shown. Every case is matched on the item's
            // x:Name, so renaming an item in XAML sends it silently to the default branch.
            switch (((ListViewItem)((ListView)sender).SelectedItem).Name)
            {
                case "ItemHome":
                    GridMain.Children.Add(uscHome);
                    // Every localized header is looked up in the current culture at selection
                    // time, so a culture change shows on the next page switch.
                    UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("mainTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;
                case "ItemGraph":
                    GridMain.Children.Add(uscGraph);
                    UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("graphTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;
				case "ItemData":
					GridMain.Children.Add(uscDataLog);
                    UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("datalogMainTitle", null, LocalizeDictionary.Instance.Culture).ToString();
					break;      
                case "ItemConfig":
                    GridMain.Children.Add(uscConfiguration);
                    UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("configTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;
                case "ItemTemp":
                    // Created on first selection and reused afterwards, like uscGsm and uscFactory
                    // below.
                    if (uscTemp == null)
                    {
                        uscTemp = new UserControlTemp();
                    }

                    GridMain.Children.Add(uscTemp);
                    // Fixed text, not taken from the localization dictionary, so it does not
                    // follow the selected culture.
                    UIElements.Instance.UserControlHeader = "All Parameters";
                    break;
                case "ItemUpdate":
                    GridMain.Children.Add(uscFWUpdate);
                    UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("updateTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemGsm":
                    if (uscGsm == null)
                    {
                        uscGsm = new UserControlGSM();
                    }
                    GridMain.Children.Add(uscGsm);
                    UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("gsmMainTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;

                case "ItemFactory":
                    if (uscFactory == null)
                    {
                        uscFactory = new UserControlFactory();
                    }

                    GridMain.Children.Add(uscFactory);
                    // Also fixed text, like the header for the temp page.
                    UIElements.Instance.UserControlHeader = "Factory";
                    break;
                default:
                    // Any item name not matched above falls back to the Home page and its header.
                    GridMain.Children.Add(uscHome);
                    UIElements.Instance.UserControlHeader = LocalizeDictionary.Instance.GetLocalizedObject("mainTabTitle", null, LocalizeDictionary.Instance.Culture).ToString();
                    break;
            }

        }

        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Pattern shared by every menu handler below. A new window owned by this one and
            // centered on it is created when none exists yet or the previous one is no longer
            // loaded, for example after it was closed, since a closed Window cannot be shown
            // again. While the window is still loaded, the click does nothing.
            if (SettingsWin == null)
            {
                SettingsWin = new SettingsWindow();
                // Owner keeps the window above this one and closes it along with this window.
                SettingsWin.Owner = this;
                SettingsWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                SettingsWin.Show();
            }
            else
            {
                // IsLoaded turns false once the window is closed, which is what allows a fresh
                // instance here.
                if (!SettingsWin.IsLoaded)
                {
                    SettingsWin = new SettingsWindow();
                    SettingsWin.Owner = this;
                    SettingsWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    SettingsWin.Show();
                }
            }
        }

        private void UserLevel_Click(object sender, RoutedEventArgs e)
        {
            if (UserLevelWin == null)
            {
                // Same create-or-replace pattern as SettingsBtn_Click, tracked in UserLevelWin.
                UserLevelWin = new UserLevelWindow();
                UserLevelWin.Owner = this;
                UserLevelWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                UserLevelWin.Show();
            }
            else
            {
                if (!UserLevelWin.IsLoaded)
                {
                    UserLevelWin = new UserLevelWindow();
                    UserLevelWin.Owner = this;
                    UserLevelWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    UserLevelWin.Show();
                }
            }
        }

        private void ToolsMenu_Click(object sender, RoutedEventArgs e)
        {
            if (ToolsMenuWin == null)
            {
                // Same pattern, tracked in ToolsMenuWin.
                ToolsMenuWin = new ToolsWindow();
                ToolsMenuWin.Owner = this;
                ToolsMenuWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ToolsMenuWin.Show();
            }
            else
            {
                if (!ToolsMenuWin.IsLoaded)
                {
                    ToolsMenuWin = new ToolsWindow();
                    ToolsMenuWin.Owner = this;
                    ToolsMenuWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    ToolsMenuWin.Show();
                }
            }
        }

        private void CloseApp_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the application, closing the owned windows opened from this menu as
            // well.
            Application.Current.Shutdown();
        }

        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            if (ChangePwd == null)
            {
                // Same pattern; the constructor argument is passed unchanged on both creation
                // paths.
                ChangePwd = new CyvaLio.Utility.ChangeDevicePassword(false);
                ChangePwd.Owner = this;
                ChangePwd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ChangePwd.Show();
            }
            else
            {
                if (!ChangePwd.IsLoaded)
                {
                    ChangePwd = new CyvaLio.Utility.ChangeDevicePassword(false);
                    ChangePwd.Owner = this;
                    ChangePwd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    ChangePwd.Show();
                }
            }
        }

        private void ClockSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ClockSet == null)
            {
                // Same pattern, tracked in ClockSet.
                ClockSet = new CyvaLio.Utility.ClockSettings();
                ClockSet.Owner = this;
                ClockSet.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ClockSet.Show();
            }
            else
            {
                if (!ClockSet.IsLoaded)
                {
                    ClockSet = new CyvaLio.Utility.ClockSettings();
                    ClockSet.Owner = this;
                    ClockSet.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    ClockSet.Show();
                }
            }
        }

        private void AdvancedToolsMenu_Click(object sender, RoutedEventArgs e)
        {
            if (AdvancedTools == null)
            {
                // Same pattern, tracked in AdvancedTools.
                AdvancedTools = new AdvancedToolsWindow();
                AdvancedTools.Owner = this;
                AdvancedTools.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                AdvancedTools.Show();
            }
            else
            {
                if (!AdvancedTools.IsLoaded)
                {
                    AdvancedTools = new AdvancedToolsWindow();
                    AdvancedTools.Owner = this;
                    AdvancedTools.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    AdvancedTools.Show();
                }
            }
        }

        private void InfoMenu_Click(object sender, RoutedEventArgs e)
        {
            if (InfoMenuWin == null)
            {
                // Same pattern; InfoMenuWin is replaced only after the previous InfoWindow has
                // unloaded.
                InfoMenuWin = new CyvaLio.Utility.InfoWindow();
                InfoMenuWin.Owner = this;
                InfoMenuWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                InfoMenuWin.Show();
            }
            else
            {
                if (!InfoMenuWin.IsLoaded)
                {
                    InfoMenuWin = new CyvaLio.Utility.InfoWindow();
                    InfoMenuWin.Owner = this;
                    InfoMenuWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    InfoMenuWin.Show();
                }
            }
        }
    }
}
