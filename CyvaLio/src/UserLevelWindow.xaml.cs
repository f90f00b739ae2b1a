using System;
using System.Windows;

namespace CyvaLio
{
    /// <summary>
    /// Changes the user level; a level above Basic is granted only with its password.
    /// </summary>
    public partial class UserLevelWindow : Window
    {
        public UserLevelWindow()
        {
            InitializeComponent();
            DataContext = CommonResources.Instance;
            LevelSelection.ItemsSource = Enum.GetValues<CommonResources.UserLevels>();
            LevelSelection.SelectedIndex = 0;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (CommonResources.Instance.ChangeUserLevel((CommonResources.UserLevels)LevelSelection.SelectedItem, LevelPassword.Password))
                Close();
            else
                ResultText.Text = "Wrong password";
        }
    }
}
