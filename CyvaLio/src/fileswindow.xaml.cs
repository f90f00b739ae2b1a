using System.Windows;

namespace CyvaLio
{
    /// <summary>
    /// Lógica de interacción para FilesWindow.xaml
    /// </summary>
    public partial class FilesWindow : Window
    {
        public FilesWindow()
        {
            InitializeComponent();
            DataContext = CommonResources.Instance;
        }

        /// <summary>
        /// OK only closes the window; this handler applies no separator choice.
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
    }
}
