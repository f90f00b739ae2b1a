namespace CyvaLio
{
    using System.Windows;
    using UniversalConnect.StdCommands;

    /// <summary>
    /// Interaction logic for GSMSettings.xaml
    /// </summary>
    public partial class GSMSettings : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GSMSettings" /> class.
        /// </summary>
        public GSMSettings()
        {
            this.InitializeComponent();
            this.DataContext = new GSMSettingsViewModel();
            this.Closed += GSMSettings_Closed;
        }

        /// <summary>
        /// Handles the Closed event of the GSMSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void GSMSettings_Closed(object sender, System.EventArgs e)
        {
            if (CommonResources.Instance.ConnectionRefreshEnabled == true)
            {
                CommonResources.Instance.GSM_RefreshData = true;
            }
        }

        /// <summary>
        /// Gets the comm resources.
        /// </summary>
        /// <value>
        /// The comm resources.
        /// </value>
        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the GSMNetworkGrids control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void GSMNetworkGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CommResources.GSM_SelectedNetworks = GSMNetworkGrid.SelectedItem as NetworkInfo;
            if (CommResources.GSM_SelectedNetworks != null)
            {
                CommResources.GSM_SelectedOperatorName = CommResources.GSM_SelectedNetworks.LongName;
            }
        }
    }
}
