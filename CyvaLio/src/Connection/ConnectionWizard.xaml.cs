/*
 * Builds a window whose DataContext is a fresh ConnectionWizardViewModel and which exposes shared
 * singletons for binding; it closes from its button or when the shared CommonResources reports
 * CloseCommand as true.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio.Connection
{
	/// <summary>
	/// Logica di interazione per ConnectionWizard.xaml
	/// </summary>
	public partial class ConnectionWizard : Window
	{
		public ConnectionWizard()
		{
			InitializeComponent();
			this.CommResources.PropertyChanged += CommResources_PropertyChanged;
			this.DataContext = new ConnectionWizardViewModel();
		}

		private void CommResources_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a change notice for CloseCommand whose current value is true closes the window;
			// a false value leaves it open.
			if (e.PropertyName == "CloseCommand")
			{
				if (CommResources.CloseCommand)
				{
					this.Close();
				}
			}
		}

		public CommonResources CommResources
		{
			get { return CommonResources.Instance; }
		}

		public ConnectionManager Connection
		{
			get { return ConnectionManager.Instance; }
		}

		public ConnectionWizardViewModel WizardParameters
		{
			get { return ConnectionWizardViewModel.Instance; }
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
