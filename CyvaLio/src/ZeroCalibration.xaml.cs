/*
 * Calibration window that binds a new ZeroCalibrationViewModel as its data context and, when its
 * close button is clicked, resumes activity on the shared ConnectionManager.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio
{
    /// <summary>
    /// Interaction logic for ZeroCalibration.xaml
    /// </summary>
    public partial class ZeroCalibration : Window
    {
        public ZeroCalibration()
        {
            InitializeComponent();
            DataContext = new ZeroCalibrationViewModel();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // After closing, a running Modbus connection only restarts its working timer;
            // otherwise the manager's Start is called instead.
            if (ConnectionManager.Instance.ModbusRunning)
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
