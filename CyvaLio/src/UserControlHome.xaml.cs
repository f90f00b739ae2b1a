/*
 * Backs a home view where the user picks a Bluetooth device. It sets a new
 * UserControlHomeViewModel as the view's DataContext. Picking a device in either list stores it as
 * the shared CommonResources.Instance.PairedDevice and records its name in
 * LastDeviceConnectedName. The scan button is enabled only while the visible-devices tab is
 * selected. NegatingConverter flips the sign of double values in both directions and passes other
 * values through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Timer = System.Timers.Timer;
using System.Xml.Serialization;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CyvaLio.ViewModels;
using System.Windows.Data;
using ZedGraph;
using UniversalConnect;
using WPFLocalizeExtension.Engine;
using Color = System.Windows.Media.Color;

namespace CyvaLio
{
    public partial class UserControlHome : UserControl
    {
        public UserControlHome()
        {
            InitializeComponent();
            // Each control instance creates its own view model object.
            DataContext = new ViewModels.UserControlHomeViewModel();
        }

        // BT Device handling
        private void BTDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BluetoothDevice selectedDevice = BTDevices.SelectedItem as BluetoothDevice;

            // The cast gives null when the selection is cleared or the item is not a
            // BluetoothDevice, and the shared device then stays as it was.
            if (selectedDevice != null)
            {
                CommonResources.Instance.PairedDevice = selectedDevice;
                // The name is read back from the singleton just set, so both selection handlers
                // keep PairedDevice and LastDeviceConnectedName in step.
                CommResources.LastDeviceConnectedName = CommonResources.Instance.PairedDevice.Name;
            }
        }

          public CommonResources CommResources => CommonResources.Instance;  


        //BT Visible Device Handling
        private void BTVisibleDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BluetoothDevice selectedDevice = BTVisibleDevices.SelectedItem as BluetoothDevice;

            if (selectedDevice != null)
            {
                CommonResources.Instance.PairedDevice = selectedDevice;
                CommResources.LastDeviceConnectedName = CommonResources.Instance.PairedDevice.Name;

        }
        }
        private void BtDevicesTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BtVisibleTab.IsSelected) 
            {
                ScanDevicesBtn.IsEnabled = true;
                                    
            } else
            {
                ScanDevicesBtn.IsEnabled = false;
            }
        }
    }
    public class NegatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convertire il valore negativo del grafico in positivo per il display
            if (value is double)
            {
                // For example, -3.5 becomes 3.5, and ConvertBack turns it back into -3.5.
                return -(double)value;
            }
            return value; // Nessuna conversione se non è double
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convertire il valore positivo in negativo per il grafico
            if (value is double)
            {
                return -(double)value;
            }
            return value; // Nessuna conversione se non è double
        }
    }
}
