/*
 * Lists GSM board events from the local SQLite database, newest first, either for the connected
 * converter or for all converters. The constructor and most commands end in LoadEvents, which
 * rebuilds the list from the current filter flags. Events is the shared
 * CommonResources.GSM_EventsList rather than a list owned here, so clearing or reloading it
 * affects every view bound to it.
 */
using System.IO;
using System.Globalization;
using System.Windows.Input;
using CyvaLio.Properties;
using UniversalConnect.StdCommands;

namespace CyvaLio.Tools
{
    /// <summary>
    /// GSM board events kept in the local database (GsmEvents): those of the connected converter or
    /// all of them, newest first. Refresh All only reloads them from the database.
    /// </summary>
    public class GSMEventLogViewModel : ObservableObject
    {
        private ICommand _refreshAllCmd, _viewLast10Cmd, _applyFilterCmd, _clearDatabaseCmd, _clearEventsCmd, _exportEventsCmd;
        private string _downloadMessage;

        public GSMEventLogViewModel()
        {
            // The first load uses whatever filter flags CommonResources holds at construction.
            LoadEvents(0);
        }

        public CommonResources CommResources => CommonResources.Instance;
        public ConnectionManager Connection => ConnectionManager.Instance;
        public ReadOnlyParameters DeviceMeasures => ReadOnlyParameters.Instance;
        public UIElements UserInterface => UIElements.Instance;

        public ObservableRangeCollection<GsmEventsLine> Events => CommResources.GSM_EventsList;

        public string DownloadMessage
        {
            get { return _downloadMessage; }
            set
            {
                if (value != _downloadMessage)
                {
                    _downloadMessage = value;
                    OnPropertyChanged(nameof(DownloadMessage));
                }
            }
        }

        // The GSM page stores each event it reads from the board; this reloads them from the database.
        public ICommand RefreshAllCmd => _refreshAllCmd ??= new RelayCommand(param => LoadEvents(0));

        /// <summary>
        /// The ten newest events of the current view.
        /// </summary>
        public ICommand ViewLast10Cmd => _viewLast10Cmd ??= new RelayCommand(param => LoadEvents(10));

        public ICommand ApplyFilterCmd => _applyFilterCmd ??= new RelayCommand(param =>
        {
            // Storing the filter flags in user settings keeps the choice across sessions; the
            // reload then applies it.
            Settings.Default.GSM_ViewConnectionSelected = CommResources.GSM_ViewConnectionSelected;
            Settings.Default.GSM_ViewAllSelected = CommResources.GSM_ViewAllSelected;
            Settings.Default.Save();
            LoadEvents(0);
        });

        public ICommand ClearDatabaseCmd => _clearDatabaseCmd ??= new RelayCommand(param =>
        {
            // Asks the database to remove the events for the connected converter's ID, then
            // reloads so the list matches what remains.
            SqLiteDataAccess.Instance.RemoveGsmEvents(UserInterface.ConverterId.Value);
            LoadEvents(0);
        });

        /// <summary>
        /// Only the shown list is emptied; the database keeps the events, and Refresh All brings
        /// them back.
        /// </summary>
        public ICommand ClearEventsCmd => _clearEventsCmd ??= new RelayCommand(param => Events.Clear());

        public ICommand ExportEventsCmd => _exportEventsCmd ??= new RelayCommand(param =>
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
            {
                InitialDirectory = CommResources.DataFolder,
                DefaultExt = ".csv",
                Filter = "CSV Files (*.csv)|*.csv",
                FileName = "GsmEvents_" + UserInterface.ConverterId.Value,
            };
            if (dialog.ShowDialog() == true)
            {
                string sep = CommResources.LogsSeparator.ToString();
                // A header line, then one line per shown event in display order. Timestamp and
                // VBatt use the invariant culture, so the output does not depend on the PC's
                // locale.
                File.WriteAllLines(dialog.FileName, new[] { string.Join(sep, "Id", "Timestamp", "VBatt", "Source", "Message") }.Concat(Events.Select(ev =>
                    string.Join(sep, ev.Id, ev.Timestamp.ToString(CultureInfo.InvariantCulture), ev.VBatt.ToString(CultureInfo.InvariantCulture), ev.Source, ev.Message))));
                UserInterface.ShowSystemMSG("Events exported");
            }
        });

        /// <summary>
        /// Events of the chosen view, newest first; the last ones only when last is not zero.
        /// </summary>
        private void LoadEvents(int last)
        {
            // When the view is not limited to the connection, null is passed instead of a
            // converter ID.
            string converter = CommResources.GSM_ViewConnectionSelected ? UserInterface.ConverterId.Value : null;
            IEnumerable<GsmEventsLine> events = SqLiteDataAccess.Instance.GetGsmEventList(converter).OrderByDescending(ev => ev.Timestamp);
            Events.Clear();
            // With 25 events and last = 10, the 10 newest are kept; last = 0 keeps all 25.
            Events.AddRange(last > 0 ? events.Take(last) : events);
            DownloadMessage = Events.Count + " events";
        }
    }
}
