/*
 * Builds the control's XAML-defined visual tree, then binds it to a new view model.
 */
using CyvaLio.ViewModels;

namespace CyvaLio
{
    /// <summary>
    /// Interaction logic for UserControlFWUpdate.xaml
    /// </summary>
    public partial class UserControlFWUpdate : System.Windows.Controls.UserControl
    {
        public UserControlFWUpdate()
        {
            InitializeComponent();
            // Each control instance creates its own view model, so instances share no binding
            // state.
            DataContext = new UserControlFWUpdateViewModel();
        }
    }
}
