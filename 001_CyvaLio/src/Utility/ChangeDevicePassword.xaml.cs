using System.Windows;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Changes the device's access password; with access set it only checks the password given.
    /// </summary>
    public partial class ChangeDevicePassword : Window
    {
        private readonly bool Access;

        public ChangeDevicePassword(bool access)
        {
            InitializeComponent();
            Access = access;
            DataContext = PasswordAccessDialogViewModel.Instance;
            if (Access) NewPasswordPanel.Visibility = Visibility.Collapsed;
        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            PasswordAccessDialogViewModel vm = PasswordAccessDialogViewModel.Instance;
            string error = Access
                ? (vm.CheckPassword(OldPassword.Password) ? null : "Wrong password")
                : await vm.ChangePassword(OldPassword.Password, NewPassword.Password, ConfirmPassword.Password);
            if (error == null)
                Close();
            else
                ResultText.Text = error;
        }
    }
}
