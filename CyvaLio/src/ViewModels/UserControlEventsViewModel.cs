using System.Windows.Threading;
using UniversalConnect.StdCommands;

namespace CyvaLio.ViewModels;

/// <summary>
/// Events page: while the interface is on, reads the converter's events past
/// CurrentEventLogNumber (EventsCount on the converter) and hands each one to the page through
/// LastEventLine and CurrentEventLogNumber, which shows and stores it.
/// </summary>
public class UserControlEventsViewModel : ObservableObject
{
    private readonly DispatcherTimer _downloadTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
    private bool _downloading;

    public UserControlEventsViewModel()
    {
        _downloadTimer.Tick += (s, e) => DownloadEvents();
        _downloadTimer.Start();
    }

    /// <summary>
    /// The columns the events filter can match.
    /// </summary>
    public Array FilterItemsList => Enum.GetValues(typeof(CommonResources.FilterItems));

    public async void DownloadEvents()
    {
        if (_downloading || !UserInterface.MainUserInterfaceOn || !CommResources.EventsDownloadEnabled || CommResources.CurrentEventLogNumber >= DeviceMeasures.EventsCount.Value)
            return;
        _downloading = true;
        await Connection.OneshotMode(ConnectionManager.OneshotDelayTime.Command);
        while (CommResources.CurrentEventLogNumber < DeviceMeasures.EventsCount.Value)
        {
            uint next = CommResources.CurrentEventLogNumber;
            GetEventLogLines cmd = new GetEventLogLines(Connection.portHandler) { FirstRow = next, RowsNumber = (ushort)Math.Min(CommResources.RowToSync, DeviceMeasures.EventsCount.Value - next) };
            if (!ConnectionManager.Ok(await ConnectionManager.Exec(cmd))) break;
            foreach (EventLogLine line in cmd.Lines)
            {
                CommResources.LastEventLine = line;
                CommResources.CurrentEventLogNumber = line.Index + 1;
            }
            if (CommResources.CurrentEventLogNumber <= next) break;
        }
        Connection.Start();
        _downloading = false;
    }

    public PelneTia.ReadOnlyParameters DeviceMeasures => PelneTia.ReadOnlyParameters.Instance;
    public CommonResources CommResources => CommonResources.Instance;
    public UIElements UserInterface => UIElements.Instance;
    public ConnectionManager Connection => ConnectionManager.Instance;
}
