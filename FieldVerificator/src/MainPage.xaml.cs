/*
 * Code-behind that gives the page a new view model as its data context and, on any report info
 * text change, sets a shared flag named for enabling report-info saving.
 */
using PelneTia;
using MaterialDesignThemes.Wpf;
using Microsoft.Data.Sqlite;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace FieldVerificator
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();
            DataContext = new MainPageViewModel();
        }

        private void ReportInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This handler only ever sets the flag to true, never back to false, and TextChanged
            // also fires when code rather than the user changes the text.
            SharedControls.Instance.FvSaveReportInfoEnabled = true;
        }
    }
}
