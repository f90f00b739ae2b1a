/*
 * Shows a converter's event log and a search view over all stored events, sharing state through
 * the singletons exposed at the end of the class. When the main interface turns on with events
 * visible and a new converter ID, the stored events for that converter are appended to the live
 * list and the event counter resumes after the last one. Each later change of the event counter
 * then appends the device's latest event and saves it, but only while downloads are enabled.
 * Opening the database fills the search lists, and the filter controls narrow or restore them.
 */
using CyvaLio.ViewModels;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace CyvaLio;

public partial class UserControlEvents : UserControl
{
    /// <summary>
    /// Set by a filter selection change so that the next text change is skipped once and the flag
    /// is cleared.
    /// </summary>
    private bool EventFilterChanged;
    /// <summary>
    /// Null until a converter's stored events have been loaded; a differing ID triggers a new load.
    /// </summary>
    private string StoredEventsConverterId;

    private List<UniversalConnect.StdCommands.EventLogLine> DBeventLogs = new();
    private List<SqLiteDataAccess.EventLogLineFull> SearchDBeventLogs = new();


    public UserControlEvents()
    {
        InitializeComponent();
        DataContext = new UserControlEventsViewModel();
        // Downloads stay off until stored events are loaded; saving search results stays off until
        // the database is opened.
        CommResources.EventsDownloadEnabled = false;
        CommResources.SaveSearchEventsEnabled = false;

        UserInterface.PropertyChanged += UserInterface_PropertyChanged;
        CommResources.PropertyChanged += CommResources_PropertyChanged;
    }

    private void UserInterface_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(UserInterface.MainUserInterfaceOn) && UserInterface.MainUserInterfaceOn && CommResources.EventsVisibility == Visibility.Visible && StoredEventsConverterId != UserInterface.ConverterId.ValAsString)
        {
            // Stored events are loaded once per converter; switching off or reconnecting the same
            // converter adds nothing. Live downloads are held off while loading, so setting the
            // log number below does not re-add the last live event.
            StoredEventsConverterId = UserInterface.ConverterId.ValAsString;
            CommResources.EventsDownloadEnabled = false;
            //Try to add the device event logs recorded locally
            DBeventLogs = SqlDataAccess.GetEventList(UserInterface.ConverterId.ValAsString);
            if (DBeventLogs.Count != 0)
            {
                foreach (var item in DBeventLogs)
                    DeviceMeasures.Events.Add(item);

                // If the last stored event has Index 41, the counter becomes 42; this takes the
                // last list element, not the largest index.
                CommResources.CurrentEventLogNumber = DBeventLogs[DBeventLogs.Count - 1].Index + 1u;
            }
            // Live downloads stay off until the stored events of this converter have been loaded,
            // so new events are not recorded while the list is being filled.
            CommResources.EventsDownloadEnabled = true;
        }
    }

    private void CommResources_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        //This signals a new EventLog is available on the device.
        if (e.PropertyName == nameof(CommResources.CurrentEventLogNumber) && CommResources.EventsDownloadEnabled)
        {
            // Any exception is swallowed, so a failed save can leave the event shown but not
            // stored.
            try
            {
                // A null name becomes empty before the line is shown and saved.
                if(CommResources.LastEventLine.NewValName == null)
                    CommResources.LastEventLine.NewValName = "";

                // Device index 5 with offset 100 becomes 105; the shared line is changed in place,
                // so the list and the database get the same adjusted object.
                CommResources.LastEventLine.Index += CommResources.CurrentEventLogOffset;
                DeviceMeasures.Events.Add(CommResources.LastEventLine);
                SqlDataAccess.AddEvent(UserInterface.ConverterId.ValAsString, UserInterface.SensorId.ValAsString, CommResources.LastEventLine);
            }
            catch { }
        }
    }

    private void EventFilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        EventFilterChanged = true;
        // Choosing another filter field also clears the current filter text.
        CommResources.EventDataFilter = "";
    }

    private void EventFilterText_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!EventFilterChanged)
        {
            CommResources.EventDataFilter = EventFilterText.Text;
            CommResources.EventsFilterExec();
        }
        else
            EventFilterChanged= false;
    }

    private void OpenDatabaseBtn_Click(object sender, RoutedEventArgs e)
    {
        // If nothing is stored, the search lists keep their previous contents, but saving is still
        // enabled below.
        SearchDBeventLogs = SqlDataAccess.GetFullEventList();
        if (SearchDBeventLogs.Count != 0)
        {
            CommResources.SearchEvents.Clear();
            CommResources.SearchEventsFiltered.Clear();

            foreach (var item in SearchDBeventLogs)
            {
                CommResources.SearchEvents.Add(item);
                CommResources.SearchEventsFiltered.Add(item);
            }

            // The count shows the unfiltered total.
            CommResources.EventsSearchCountView = CommResources.SearchEvents.Count;
        }

        CommResources.SaveSearchEventsEnabled = true;
    }

    private void ClearEventFilterButton_Click(object sender, RoutedEventArgs e)
    {
        // Restores every loaded result without resetting the filter text or the count.
        CommResources.SearchEventsFiltered.Clear();
        foreach (var item in CommResources.SearchEvents)
            CommResources.SearchEventsFiltered.Add(item);
    }

    /// <summary>
    /// Each property returns the shared singleton, so all handlers read and write the same state.
    /// </summary>
    public CommonResources CommResources => CommonResources.Instance;
    public PelneTia.ReadOnlyParameters DeviceMeasures => PelneTia.ReadOnlyParameters.Instance;
    public UIElements UserInterface => UIElements.Instance;
    public SqLiteDataAccess SqlDataAccess => SqLiteDataAccess.Instance;
}
