/*
 * Loads the window's XAML layout and binds it to a view model built from a sensor ID.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio
{
    /// <summary>
    /// Interaktionslogik für SendDataToServer.xaml
    /// </summary>
    public partial class SendDataToServer : Window
    {
        public SendDataToServer(string _sensorID)
        {
            InitializeComponent();
            // Each window gets its own view model for the sensor ID it was given.
            DataContext = new SendDataToServerViewModel(_sensorID);
        }
    }
}
