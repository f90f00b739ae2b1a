using System.Windows.Controls;
using static CyvaLio.LicenseService;
using static CyvaLio.CommPort;
using static CyvaLio.DatabaseAdapter;
using CyvaLio.ViewModels;
using WPFLocalizeExtension.Engine;
using CyvaLio.Class_Library;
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
