/*
 * Code-behind for a WPF user control that imports network records from a semicolon-separated CSV
 * file and filters the shared network list by typed text. The import empties the list and counter
 * on the CommonResources singleton, then fills both row by row and passes each record to
 * SqLiteDataAccess. It runs the shared filter once at the end. The filter box and clear button
 * write MccFilter and rerun that filter.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using CyvaLio.ViewModels;
using System;

namespace CyvaLio
{
    public partial class UserControlGSM
    {
        public UserControlGSM()
        {
            InitializeComponent();
            DataContext = new UserControlGSMViewModel();

        }

        /// <summary>
        /// Shared singleton whose list, counter and filter all handlers here modify.
        /// </summary>
        public CommonResources CommResources => CommonResources.Instance;

        #region METODI PER LETTURA ELENCO NETWORKS e FILTRAGGIO

        /// <summary>
        /// event per importazione file csv (pulsante OpenCsvButton)  
        /// ogni riga del file viene inserita come rete nell'elenco networks e nel database
        /// </summary>

        private void OpenCsvButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = @"CSV Files (*.csv)|*.csv",
                DefaultExt = ".csv",
                InitialDirectory = CommResources.DataFolder

            };
            if (dialog.ShowDialog() == true)
            {
                LoadCsvData(dialog.FileName);
            }
        }

        /// <summary>
        /// Runs on the UI thread, and each await lets the UI refresh while rows arrive.
        /// </summary>
        private async void LoadCsvData(string _fileName)
        {
            string filePath = Path.GetFullPath(_fileName);
            CommResources.ListaNetworks.Clear();
            CommResources.NetworksNumber = 0;
            string Line;
            using (StreamReader reader = new StreamReader(filePath))
            {
                // The first line is read and discarded; the second is the first row parsed.
                Line = reader.ReadLine();
                Line = reader.ReadLine();
                while (Line != null)
                {
                    string[] values = Line.Split(';');
                    // Rows with under ten fields are skipped, and fields past the tenth are
                    // ignored.
                    if (values.Length < 10)
                    {
                        Line = reader.ReadLine();
                        continue;
                    }
                    NetworksDataInfo Networkitem = new NetworksDataInfo();
                    Networkitem.Mcc = values[0];
                    Networkitem.Mnc = values[1];
                    // A non-numeric third field leaves Plmn at its default.
                    if (uint.TryParse(values[2], out var temp))
                    {
                        Networkitem.Plmn = temp;
                    }
                    Networkitem.Region = values[3];
                    Networkitem.Country = values[4];
                    Networkitem.ISO = values[5];
                    Networkitem.Operator = values[6];
                    Networkitem.Brand = values[7];
                    Networkitem.Tadig = values[8];
                    Networkitem.Bands = values[9];


                    CommResources.ListaNetworks.Add(Networkitem);
                    SqLiteDataAccess.Instance.AddNetwork(Networkitem);
                    CommResources.NetworksNumber++;
                    Line = reader.ReadLine();
                    // Adds 10 ms per row, so 1000 rows take at least about ten seconds.
                    await Task.Delay(10);

                }
            }
            // Filtering runs once after the whole file instead of per row.
            CommResources.ListaNetworksFilterExec();
            CommResources.NetworksNumber = CommResources.ListaNetworks.Count;
        }


        private void NetworkFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CommonResources.Instance.MccFilter = NetworkFilterBox.Text;
            CommResources.ListaNetworksFilterExec();
        }

        private void ClearNetworkFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting Text raises TextChanged only if the text changes, so the next two lines also
            // cover an already empty box.
            NetworkFilterBox.Text = "";
            CommonResources.Instance.MccFilter = NetworkFilterBox.Text;
            CommResources.ListaNetworksFilterExec();
        }
        #endregion
    }
}
