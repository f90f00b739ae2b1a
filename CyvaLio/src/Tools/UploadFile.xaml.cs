using System.Windows;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Writes a parameter file (configuration, backup or .ecls licence) to the connected converter,
    /// one parameter at a time, after the file's checks pass.
    /// </summary>
    public partial class UploadFile : Window
    {
        public UploadFile(string fileName, UploadFileViewModel.UploadModes mode, bool clone)
        {
            InitializeComponent();
            DataContext = new UploadFileViewModel(fileName, mode, clone);
        }
    }
}
