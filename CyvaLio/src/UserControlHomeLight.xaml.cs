/*
 * Home view variant whose code-behind only loads its XAML and sets a new UserControlHomeViewModel
 * as its DataContext.
 */
using System.Windows.Controls;
using CyvaLio.ViewModels;
using WPFLocalizeExtension.Engine;
using System.Windows;

namespace CyvaLio
{
    public partial class UserControlHomeLight : UserControl
    {
        public UserControlHomeLight()
        {
            InitializeComponent();
            DataContext = new ViewModels.UserControlHomeViewModel();
        }
    }
}
