/*
 * Editor window whose save and save-as buttons stay disabled until a bound grid edit reaches its
 * source, then enables both through shared resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PelneTia;

namespace CyvaLio.Tools
{
    public partial class FileEditor : Window
    {
        public FileEditor()
        {
            InitializeComponent();
            // Both flags live on the CommonResources singleton, so opening a new editor resets any
            // enabled state left from an earlier edit.
            CommResources.SaveFileBtnIsEnabled = false;
            CommResources.SaveFileAsBtnIsEnabled = false;
            DataContext = new FileEditorViewModel();
            
        }
        public CommonResources CommResources { get { return CommonResources.Instance; } }
        private void DataGrid_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            CommResources.SaveFileBtnIsEnabled = true;
            CommResources.SaveFileAsBtnIsEnabled = true;
        }
    }
}
