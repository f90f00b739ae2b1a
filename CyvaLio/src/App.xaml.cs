/*
 * Shows one main window: MainWindowLight when CommonResources.Instance.LightMode is true,
 * otherwise MainWindow.
 */
using System.Windows;

namespace CyvaLio
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Window main = CommonResources.Instance.LightMode ? new MainWindowLight() : new MainWindow();
            main.Show();
        }
    }
}
