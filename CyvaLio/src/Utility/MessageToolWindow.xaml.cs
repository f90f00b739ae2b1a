/*
 * Shows a WPF window whose data context is a view model that exposes SkinData.Instance and
 * MessageTool.Instance for binding. The exit button closes the window, and the Closed handler
 * attached in the constructor does nothing.
 */
using System;
using System.Windows;

using PelneTia;

namespace CyvaLio.Utility
{
    /// <summary>
    /// Logica di interazione per MessageToolWindow.xaml
    /// </summary>
    public partial class MessageToolWindow : Window
    {
        public MessageToolWindow()
        {
            InitializeComponent();
            // The view model stores no state of its own: each read of ActiveSkin or Params returns
            // the current static Instance.
            DataContext = new MessageToolWindowViewModel();
            this.Closed += MessageToolWindow_Closed;
        }

        private void MessageToolWindow_Closed(object sender, EventArgs e)
        {
        }

        public void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    public class MessageToolWindowViewModel : ObservableObject
    {
        public SkinData ActiveSkin => SkinData.Instance;
        public MessageTool Params => MessageTool.Instance;

        public MessageToolWindowViewModel()
        {
            
        }
    }
}
