namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Provides methods centralized handling of IPC commands between QS Suite and QS Suite SystemApplication executed by the QS Suite SystemApplication client.
    /// </summary>
    public interface IWindowRemoteProcedureCallServiceContract
    {
        #region Methods
        /// <summary>
        /// Requests the bring into view of the specified window. If windowName is null or empty, the main window is brought into view.
        /// </summary>
        /// <param name="windowName">The window name or null to bring the main window into view.</param>
        void RequestBringIntoView(string windowName);

        /// <summary>
        /// Requests to collapse the specified window to the tray. If windowName is null or empty, the main window is collapsed to the tray.
        /// </summary>
        /// <param name="windowName">The window name or null to collapse the main window to the tray.</param>
        void RequestCollapseToTray(string windowName);

        /// <summary>
        /// Requests the closure of the application. If windowName is empty or null, the main window is closed.
        /// </summary>
        /// <param name="windowName">The window name or null to close the main window.</param>
        void RequestCloseApplication(string windowName);

        /// <summary>
        /// Requests the execution of a software application in the main window of QS Suite.
        /// </summary>
        /// <param name="windowName">The window name or null tho show the dialog in main window.</param>
        /// <param name="executionInfo">The execution info as JSON string.</param>
        void RequestSoftwareApplicationExecution(string windowName, string executionInfo);

        /// <summary>
        /// Requests the processing of a suite protocol uri in the main window of QS Suite.
        /// </summary>
        /// <param name="windowName">The window name of null to show the message box in main window.</param>
        /// <param name="uri">The suite protocol uri.</param>
        void RequestSuiteProtocolProcessing(string windowName, string uri);
        #endregion Methods
    }
}
