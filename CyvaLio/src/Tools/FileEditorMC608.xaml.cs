/*
 * Window that loads its layout and binds to a new FileEditorMC608ViewModel.
 */
using System.Windows;

namespace CyvaLio.Tools
{
    public partial class FileEditorMC608 : Window
    {
        public FileEditorMC608()
        {
            InitializeComponent();
            DataContext = new FileEditorMC608ViewModel();
        }
    }
}
