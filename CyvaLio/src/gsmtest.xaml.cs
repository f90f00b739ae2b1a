using System.Windows;
using System; 
using System.Windows.Controls;

namespace CyvaLio
{
    public partial class GSMTest : Window
    {
        public GSMTest()
        {
            InitializeComponent();
            DataContext = new GSMTestViewModel(); // Initialize ViewModel
            this.Closed += GSMTest_Closed;      // Assign our function to event Closed
        }

        public CommonResources CommResources => CommonResources.Instance;

        void GSMTest_Closed(object sender, EventArgs e) //Actions to execute when closing the GSM test form
        {
            if (CommResources.ConnectionRefreshEnabled)
                CommResources.GSM_RefreshData = true;
        }

        private void GSMNetworkGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
