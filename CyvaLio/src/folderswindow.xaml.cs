using System.Windows;

namespace CyvaLio
{
    /// <summary>
    /// Lógica de interacción para FoldersWindow.xaml
    /// </summary>
    public partial class FoldersWindow : Window
    {
        public FoldersWindow()
        {
            InitializeComponent();
            DataContext = CommonResources.Instance;
        }

        /// <summary>
        /// OK only closes; this handler reads or saves none of the folder boxes.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>Writes the settings file with the values shown.</summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            CommonResources.Instance.SaveCfgFilesCmd();
        }

        /// <summary>Puts every folder back to its default and writes the settings file.</summary>
        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            CommonResources.Instance.RestoreDefaultFoldersCmd();
        }
    }
}
