/*
 * Lets the user pick the interface language from the localizer's available cultures and applies
 * the choice at once. The window binds to the shared CommonResources singleton. A selection change
 * stores the culture in user settings and switches the localizer. It then retranslates parameters
 * and refreshes the parameter menu.
 */
using CyvaLio.Properties;
using CyvaLio.Utility;
using System.Windows;
using System.Windows.Controls;
using WPFLocalizeExtension.Engine;

namespace CyvaLio
{
    public partial class EnviromentWindow : Window
    {
        public EnviromentWindow()
        {
            InitializeComponent();
            DataContext = CommonResources.Instance;

            this.LanguageSelect.ItemsSource = LocalizeDictionary.Instance.MergedAvailableCultures;
            // The stored culture is preselected so the list opens on the language currently in
            // use.
            this.LanguageSelect.SelectedItem = Settings.Default.CurrentCulture;
        }

        private void LanguageSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast holds because every item comes from the culture list set as ItemsSource.
            Settings.Default.CurrentCulture = (System.Globalization.CultureInfo)this.LanguageSelect.SelectedItem;
            LocalizeDictionary.Instance.Culture = Settings.Default.CurrentCulture;
            Settings.Default.Save();
            CommonResources.Instance.UserLanguage = Settings.Default.CurrentCulture.Name;
            
            // Translation runs only after the localizer's culture is switched, and the menu is
            // refreshed after it.
            ParametersTranslator.Instance.Translate();
            CommonResources.Instance.RefreshParamMenu();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>Writes the settings file, which holds the language read at the next start.</summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            CommonResources.Instance.SaveCfgFilesCmd();
        }

        /// <summary>Writes the settings file with the chosen restore mode, which the next start carries out.</summary>
        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled so the restore request is saved once per session.
            CommonResources.Instance.AppRestoreButtonEnable = false;
            CommonResources.Instance.SaveCfgFilesCmd();
        }
    }
}
