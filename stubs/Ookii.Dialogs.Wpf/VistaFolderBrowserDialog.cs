// Stand-in for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog: wraps WPF's own OpenFolderDialog.
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf;

public class VistaFolderBrowserDialog
{
    /// <summary>
    /// Unlike the library, this cannot preset the starting folder.
    /// </summary>
    public string SelectedPath { get; private set; }

    public bool? ShowDialog()
    {
        var dialog = new OpenFolderDialog();
        var result = dialog.ShowDialog();
        if (result == true) SelectedPath = dialog.FolderName;
        return result;
    }
}
