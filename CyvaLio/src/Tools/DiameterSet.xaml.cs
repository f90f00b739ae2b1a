/*
 * Window that binds a new DiameterSetViewModel and, when it closes, restarts communication: the
 * Modbus timer when the device reports Running, ConnectionManager.Start otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Logica di interazione per DiameterSet.xaml
    /// </summary>
    public partial class DiameterSet : Window
    {
        public DiameterSet()
        {
            InitializeComponent();

            this.DataContext = new DiameterSetViewModel();
            this.Closed += DiameterSet_Closed;
        }



        private void DiameterSet_Closed(object sender, EventArgs e)
        {
            // The choice depends on the device's running state, not on the connection type.
            if(UniversalConnect.Memory.Parameters.Instance.RunningKey == UniversalConnect.Memory.Parameters.RunningKeys.Running)
            {
                ConnectionManager.Instance.MBWorkingTimerStart();
            }else
            {
                ConnectionManager.Instance.Start();
            }
            
        }
    }
}
