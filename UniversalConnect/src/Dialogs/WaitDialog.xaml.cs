/*
 * WPF window code-behind whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace UniversalConnect.Dialogs;

public partial class WaitDialog : Window
{
    public WaitDialog()
    {
        InitializeComponent();
    }
}
