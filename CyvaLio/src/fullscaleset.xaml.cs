/*
 * Hosts the full-scale settings window, bound to a new FullScaleSetViewModel. On close, it resumes
 * device communication by the route that fits the connection type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyvaLio.Tools;

namespace CyvaLio
{
    /// <summary>
    /// Логика взаимодействия для FullScaleSet.xaml
    /// </summary>
    public partial class FullScaleSet : Window
    {
        public FullScaleSet()
        {
            InitializeComponent();
            this.DataContext = new FullScaleSetViewModel();
            this.Closed += FullScaleSet_Closed;
        }

        private void FullScaleSet_Closed(object sender, EventArgs e)
        {
            // Modbus restarts its working timer, and every other connection type calls
            // ConnectionManager.Start.
            if (CommonResources.Instance.ConnectionType == CommonResources.ConnType.Modbus)
            {
                ConnectionManager.Instance.MBWorkingTimerStart();
            }
            else
            {
                ConnectionManager.Instance.Start();
            }
        }
    }
}
