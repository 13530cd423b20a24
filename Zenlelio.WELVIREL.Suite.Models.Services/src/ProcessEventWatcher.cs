/*
 * Turns WMI process start or stop trace events into ProcessEventArgs. The constructor picks the
 * WQL query for the given event type and subscribes to the underlying watcher, which delivers
 * events only between Start and Stop. Each event that arrives is converted by reading its
 * ProcessID, ParentProcessID, ProcessName and, for stops, ExitStatus. The result is raised through
 * ProcessEvent with the watcher as sender. The event type is fixed for each instance.
 */
using System.Management;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the ManagementEventWatcher class for mocking.")]
internal sealed class ProcessEventWatcher : IProcessEventWatcher
{
    #region Fields

    private readonly ProcessEventType _EventType;
    private readonly ManagementEventWatcher _Watcher;

    #endregion

    #region Events

    public event EventHandler<ProcessEventArgs> ProcessEvent;

    #endregion

    #region Construction

    public ProcessEventWatcher(ProcessEventType eventType)
    {
        _EventType = eventType;
        _Watcher = new ManagementEventWatcher(new WqlEventQuery(GetEventQuery(eventType)));
        _Watcher.EventArrived += OnEventArrived;
    }
    #endregion

    #region Methods

    public void Dispose() => _Watcher?.Dispose();
    public void Start() => _Watcher.Start();
    public void Stop() => _Watcher.Stop();

    /// <summary>
    /// Any value other than Start or Stop throws here, so the constructor fails before a watcher
    /// exists.
    /// </summary>
    private static string GetEventQuery(ProcessEventType eventType) => eventType switch
    {
        ProcessEventType.Start => "SELECT * FROM Win32_ProcessStartTrace",
        ProcessEventType.Stop => "SELECT * FROM Win32_ProcessStopTrace",
        _ => throw new ArgumentOutOfRangeException(nameof(eventType), eventType, null)
    };

    /// <summary>
    /// The event's property getter is passed on as a delegate, and its MOF text becomes
    /// ProcessEventArgs.Event.
    /// </summary>
    private void OnEventArrived(object sender, EventArrivedEventArgs args) => ProcessEvent?.Invoke(sender, CreateProcessEventArgs(_EventType, args.NewEvent.GetPropertyValue, args.NewEvent.GetText(TextFormat.Mof)));

    private static ProcessEventArgs CreateProcessEventArgs(ProcessEventType eventType, Func<string, object> getPropertyValue, object eventObject)
    {
        // An ID that is missing or not a uint stays 0. Convert.ToInt32 then throws
        // OverflowException for an ID above int.MaxValue.
        uint id = default;
        uint parentId = default;

        object value = getPropertyValue("ProcessID");
        if (value is uint valueId)
        {
            id = valueId;
        }

        value = getPropertyValue("ParentProcessID");
        if (value is uint valueParentId)
        {
            parentId = valueParentId;
        }

        ProcessEventArgs eventArgs = new()
        {
            Id = Convert.ToInt32(id),
            ParentId = Convert.ToInt32(parentId),
            Name = getPropertyValue("ProcessName").ToString(),
            Event = eventObject,
            EventType = eventType,
            ExitCode = eventType switch
            {
                ProcessEventType.Start => null,
                ProcessEventType.Stop => uint.TryParse(getPropertyValue("ExitStatus").ToString(), out uint result) ? result : null,
                _ => null
            }
        };

        return eventArgs;
    }

    #endregion
}
