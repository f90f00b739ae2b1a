/*
 * Hosts the fast log download window: binds a new view model, turns the start button's enabled
 * flag off whenever either page-range box changes, and on closing starts the connection manager
 * path that matches the connection type.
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
    /// Логика взаимодействия для log_fast_download.xaml
    /// </summary>
    public partial class LogFastDownload : Window
    {
        public LogFastDownload()
        {
            InitializeComponent();
            // Bindings read this new instance, while the text handlers below write through the
            // static LogFastDownloadViewModel.Instance instead.
            DataContext = new LogFastDownloadViewModel();
            Closed += LogFastDownload_Closed;
        }

        private void LogFastDownload_Closed(object? sender, EventArgs e)
        {
            // Modbus starts only the Modbus working timer; every other ConnType value falls to the
            // default and calls Start.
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
            // Any edit to the first-page box sets StartBtnEnabled to false on the static Instance.
            LogFastDownloadViewModel.Instance.StartBtnEnabled = false;
        }

        private void LasstPageBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The last-page box follows the same rule.
            LogFastDownloadViewModel.Instance.StartBtnEnabled = false;
        }
    }
}
