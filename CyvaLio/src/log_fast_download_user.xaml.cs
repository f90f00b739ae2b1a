/*
 * Hosts the user variant of the fast log download window with the same flow: a new view model as
 * DataContext, the start button flag turned off on page-range edits, and a
 * connection-type-dependent connection manager call on close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.IO.Ports;
using System.Windows.Threading;
using System.ComponentModel.Design;
namespace CyvaLio
{
    /// <summary>
    /// Логика взаимодействия для LogFastDownloadUser.xaml
    /// </summary>
    public partial class LogFastDownloadUser : Window
    {
        public LogFastDownloadUser()
        {
            InitializeComponent();
            // Bindings use this new object; the handlers below change StartBtnEnabled through the
            // static Instance instead.
            DataContext = new LogFastDownloadViewModel();
            // Hooking Closed ties the connection manager call to this window closing, however it
            // is closed.
            Closed += LogFastDownloadUser_Closed;
        }

        private void LogFastDownloadUser_Closed(object? sender, EventArgs e)
        {
            // For Modbus only MBWorkingTimerStart runs; any other connection type goes to Start.
            switch (CommonResources.Instance.ConnectionType)
            {
                case CommonResources.ConnType.Modbus:
                    {
                        ConnectionManager.Instance.MBWorkingTimerStart();
                        break;
                    }
                default:
                    {
                        ConnectionManager.Instance.Start();
                        break;
                    }
            }
        }

        private void FirstPageBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Editing either page bound leaves StartBtnEnabled false until other code sets it true
            // again.
            LogFastDownloadViewModel.Instance.StartBtnEnabled = false;
        }

        private void LasstPageBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            LogFastDownloadViewModel.Instance.StartBtnEnabled = false;
        }
    }
}
