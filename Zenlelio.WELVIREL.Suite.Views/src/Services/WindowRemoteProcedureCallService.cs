/*
 * Exchanges string commands between processes by sending WM_COPYDATA to a top-level window found
 * by its title. The sending methods look up the window and send either a bare command word or a
 * command word, a tab and a payload. The receiving side first recognises the window message with
 * IsCommandMessage, then pulls the text out of lParam with ExtractWindowMessage. It classifies
 * that text with the Is* methods, two of which also return the payload.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>An export service for a window remote procedure call. See: https://www.codeproject.com/Articles/1685/Interprocess-Communication-Using-Windows-Messages#MessageSystem, https://stackoverflow.com/questions/734930/how-to-send-simple-string-between-two-programs-using-winapi-messages and https://stackoverflow.com/questions/543920/can-you-send-a-simple-string-between-two-programs-using-posted-messages</summary>
[Export(typeof(IWindowRemoteProcedureCallServiceContract))]
[Export(typeof(IWindowRemoteProcedureCallServiceExContract))]
[ExcludeFromCodeCoverage(Justification = "Too basic system wrapper class.")]
internal class WindowRemoteProcedureCallService : IWindowRemoteProcedureCallServiceExContract
{
    #region Constants

    /// <summary>
    /// These are the command words the receiver compares against. The first two are sent alone; the
    /// last two are used as prefixes before a tab-separated payload.
    /// </summary>
    private const string _MAIN_WINDOW_BRING_INTO_VIEW_MSG = "SUITE_MAIN_WINDOW_BRING_INTO_VIEW";
    private const string _MAIN_WINDOW_COLLAPSE_TO_TRAY_MSG = "SUITE_MAIN_WINDOW_COLLAPSE_TO_TRAY";
    private const string _START_SOFTWARE_APPLICATION = "SUITE_START_SOFTWARE_APPLICATION";
    private const string _SUITE_PROTOCOL_PROCESSING = "SUITE_PROTOCOL_PROCESSING";

    /// <summary>
    /// A tab separates the command word from its payload. Parsing keeps only the text up to the
    /// next tab, so "SUITE_START_SOFTWARE_APPLICATION\tabc\tdef" yields "abc".
    /// </summary>
    private const char _MESSAGE_SEPARATOR = '\t';

    private const string _QUIT_APPLICATION_MSG = "QUIT_APP";

    /// <summary>
    /// These are the standard Windows message IDs for WM_COPYDATA and WM_SETTINGCHANGE.
    /// </summary>
    private const int _WM_COPYDATA = 0x004A;
    private const int _WM_SETTINGCHANGE = 0x001A;

    private const int _DW_DATA = 100; // An arbitrary value to uniquely identify the data.

    #endregion

    #region Nested Types

    /// <summary>
    /// This mirrors the Win32 COPYDATASTRUCT layout in sequential order. lpData is marshalled as a
    /// pointer to a UTF-16 string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    // ReSharper disable once InconsistentNaming
    private struct CopyDataStruct
    {
        public IntPtr dwData;

        /// <summary>
        /// This is the byte length of the data pointed to by lpData, set by SendWindowMessage to
        /// include the terminator.
        /// </summary>
        public int cbData;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string? lpData;
    }

    #endregion

    #region Fields

    private readonly ILogger<WindowRemoteProcedureCallService> _Logger;

    #endregion

    #region Constructors

    [ImportingConstructor]
    public WindowRemoteProcedureCallService([Import] ILoggerFactory loggerFactory)
    {
        _Logger = new Logger<WindowRemoteProcedureCallService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
        _Logger.LogTrace("Service is started");
    }

    #endregion

    #region Methods

    #region External libraries and methods

    /// <summary>
    /// FindWindowW with a null class name matches on window title only. It returns 0 when no window
    /// has that title.
    /// </summary>
    [DllImport("User32.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode)]
    private static extern int FindWindow([In] string? lpClassName, [In] string? lpWindowName);

    /// <summary>
    /// SendMessageW blocks until the target window has processed the message and returns the
    /// receiver's result.
    /// </summary>
    [DllImport("User32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
    private static extern int SendMessage([In] int hWnd, [In] int msg, [In] int wParam, [In][Out] ref CopyDataStruct lParam);

    #endregion

    public void RequestBringIntoView(string windowName)
    {
        _Logger.LogDebug("Bringing window \"{windowName}\" back into view", windowName);
        // When no window has that title, the handle is 0 and nothing is sent.
        SendWindowMessage(GetWindowHandle(windowName), _MAIN_WINDOW_BRING_INTO_VIEW_MSG);
    }

    public void RequestCollapseToTray(string windowName)
    {
        _Logger.LogDebug("Sending window \"{windowName}\" to tray", windowName);
        SendWindowMessage(GetWindowHandle(windowName), _MAIN_WINDOW_COLLAPSE_TO_TRAY_MSG);
    }

    public void RequestCloseApplication(string windowName)
    {
        _Logger.LogDebug("Got request to close application with window \"{windowName}\"", windowName);

        SendWindowMessage(GetWindowHandle(windowName), _QUIT_APPLICATION_MSG);
    }

    public void RequestSoftwareApplicationExecution(string windowName, string executionInfo) // executionInfo is a string, which encodes all the necessary information for the execution.
    {
        // For example, executionInfo "x" produces "SUITE_START_SOFTWARE_APPLICATION\tx".
        SendWindowMessage(GetWindowHandle(windowName), $"{_START_SOFTWARE_APPLICATION}{_MESSAGE_SEPARATOR}{executionInfo}");
    }

    public bool IsRequestBringIntoViewMessage(string message)
    {
        // This is an exact, case-sensitive comparison without trimming, unlike the two parsing
        // methods, which trim first.
        return message == _MAIN_WINDOW_BRING_INTO_VIEW_MSG;
    }

    public bool IsRequestCollapseToTrayMessage(string message)
    {
        return message == _MAIN_WINDOW_COLLAPSE_TO_TRAY_MSG;
    }

    public bool IsRequestQuitApplicationMessage(string message)
    {
        return message == _QUIT_APPLICATION_MSG;
    }

    public bool IsRequestShortcutExecution(string message, out string executionInfo)
    {
        if (message is null)
        {
            throw new ArgumentNullException(nameof(message));
        }

        // Leading and trailing whitespace is removed before splitting, so a trailing newline does
        // not end up in the payload.
        string[] splitMessage = message.Trim().Split(_MESSAGE_SEPARATOR);

        // There must be at least two parts and the first must be the command word exactly. For
        // example, the bare "SUITE_START_SOFTWARE_APPLICATION" with no tab fails here.
        if (splitMessage.Length < 2 || splitMessage[0] != _START_SOFTWARE_APPLICATION)
        {
            executionInfo = null;
            return false;
        }

        executionInfo = splitMessage[1];
        return splitMessage[0] == _START_SOFTWARE_APPLICATION;
    }

    public bool IsRequestProtocolProcessing(string message, out string uri)
    {
        if (message is null)
        {
            throw new ArgumentNullException(nameof(message));
        }

        // This is the same parsing as IsRequestShortcutExecution, but with the protocol command
        // word.
        string[] splitMessage = message.Trim().Split(_MESSAGE_SEPARATOR);

        if (splitMessage.Length < 2 || splitMessage[0] != _SUITE_PROTOCOL_PROCESSING)
        {
            uri = null;
            _Logger.LogTrace("No Suite Protocol message");

            return false;
        }

        uri = splitMessage[1];
        _Logger.LogTrace("URI from message: {uri}", uri);

        return splitMessage[0] == _SUITE_PROTOCOL_PROCESSING;
    }

    public void RequestSuiteProtocolProcessing(string windowName, string uri) // uri is a string, which encodes all the necessary information for receiving side.
    {
        SendWindowMessage(GetWindowHandle(windowName), $"{_SUITE_PROTOCOL_PROCESSING}{_MESSAGE_SEPARATOR}{uri}");
    }

    /// <summary>
    /// lParam is the WM_COPYDATA lParam. It is copied into a CopyDataStruct, whose lpData is read
    /// back as a UTF-16 string.
    /// </summary>
    public string ExtractWindowMessage(IntPtr lParam)
    {
        CopyDataStruct? dataStruct = (CopyDataStruct?)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
        return dataStruct!.Value.lpData!;
    }

    public bool IsCommandMessage(int message)
    {
        // This lets a window procedure pick out messages sent by SendWindowMessage before calling
        // ExtractWindowMessage.
        return message == _WM_COPYDATA;
    }

    public bool IsSettingsChangeMessage(int message)
    {
        return message == _WM_SETTINGCHANGE;
    }

    private static int GetWindowHandle(string windowName)
    {
        // The handle is kept as an int; 0 means no matching window.
        return FindWindow(null, windowName);
    }

    private static int SendWindowMessage(int hWnd, string msg)
    {
        int result = 0;

        // Only a positive handle is messaged; otherwise the method returns 0 without sending.
        if (hWnd > 0)
        {
            byte[] sarr = Encoding.Unicode.GetBytes(msg);

            CopyDataStruct cds;
            cds.dwData = _DW_DATA;

            cds.lpData = msg;
            // This is the UTF-16 byte count plus 2 for the null terminator. For example,
            // "QUIT_APP" has 8 chars, which gives 16 bytes plus 2, or 18.
            cds.cbData = sarr.Length + 2;

            result = SendMessage(hWnd, _WM_COPYDATA, 0, ref cds);
        }

        return result;
    }

    #endregion
}
