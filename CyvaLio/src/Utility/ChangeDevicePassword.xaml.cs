/*
 * Collects the old password and the new one twice, and passes all three to the shared
 * PasswordAccessDialogViewModel instance. The dialog closes only when ChangePassword returns null;
 * any other returned text is shown as the error and the dialog stays open.
 */
using System.Windows;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Changes the device's access password.
    /// </summary>
    public partial class ChangeDevicePassword : Window
    {
        public ChangeDevicePassword(bool access)
        {
            InitializeComponent();
            DataContext = PasswordAccessDialogViewModel.Instance;
        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            PasswordAccessDialogViewModel vm = PasswordAccessDialogViewModel.Instance;
            string error = await vm.ChangePassword(OldPassword.Password, NewPassword.Password, ConfirmPassword.Password);
            if (error == null)
                Close();
            else
                ResultText.Text = error;
        }
    }
}
