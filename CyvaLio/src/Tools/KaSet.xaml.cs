using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Logica di interazione per KaSet.xaml
    /// </summary>
    public partial class KaSet : Window
    {
        public KaSet()
        {
            InitializeComponent();

            DataContext = new KaSetViewModel();

            // Closing the window restarts the Modbus polling that the view model stopped in its
            // constructor, so every exit path, including the title-bar close, resumes reads.
            this.Closed += KaSet_Closed;
        }

        private void KaSet_Closed(object sender, System.EventArgs e)
        {
            //Riavvio il ciclo di letture MODBUS
            ConnectionManager.Instance.MBWorkingTimerStart();
        }
    }
}
