using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using Zenlelio.WELVIREL.Suite.Views.Services;

namespace Suite.Tests.UI;

/// <summary>
/// The requests that a second ZQS (Startup) and the updater send to the main window as WM_COPYDATA,
/// read as the main window reads them: through the window remote procedure call service the
/// container hands out. The texts are the ones the service's Request* senders put in the message.
/// </summary>
public sealed class WindowMessageRequestTests : IDisposable
{
    private const int _WM_COPYDATA = 0x004A;
    private const int _WM_SETTINGCHANGE = 0x001A;

    private readonly CompositionContainer _Container = new(new TypeCatalog(typeof(WindowRemoteProcedureCallService)));

    public WindowMessageRequestTests() => _Container.ComposeExportedValue<ILoggerFactory>(NullLoggerFactory.Instance);

    public void Dispose() => _Container.Dispose();

    private IWindowRemoteProcedureCallServiceExContract Service => _Container.GetExportedValue<IWindowRemoteProcedureCallServiceExContract>();

    /// <summary>
    /// The COPYDATASTRUCT as the sender fills it (dwData 100, byte count with the terminator).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct CopyData
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpData;
    }

    /// <summary>
    /// The text the receiving window gets from the message's lParam.
    /// </summary>
    private string Receive(string text)
    {
        var lParam = Marshal.AllocHGlobal(Marshal.SizeOf<CopyData>());
        try
        {
            Marshal.StructureToPtr(new CopyData { dwData = 100, cbData = (text.Length + 1) * 2, lpData = text }, lParam, false);
            var message = Service.ExtractWindowMessage(lParam);
            Marshal.DestroyStructure<CopyData>(lParam);
            return message;
        }
        finally
        {
            Marshal.FreeHGlobal(lParam);
        }
    }

    /// <summary>
    /// Which request the text is, by the service's checks, with its payload.
    /// </summary>
    private (string Request, string? Payload)[] Requests(string message)
    {
        var service = Service;
        var requests = new List<(string, string?)>();
        if (service.IsRequestBringIntoViewMessage(message)) requests.Add(("BringIntoView", null));
        if (service.IsRequestCollapseToTrayMessage(message)) requests.Add(("CollapseToTray", null));
        if (service.IsRequestQuitApplicationMessage(message)) requests.Add(("Quit", null));
        if (service.IsRequestShortcutExecution(message, out var executionInfo)) requests.Add(("Shortcut", executionInfo));
        if (service.IsRequestProtocolProcessing(message, out var uri)) requests.Add(("Protocol", uri));
        return [.. requests];
    }

    [Fact]
    public void EachRequestTheSendersBuildIsReadAsThatRequestOnly()
    {
        Assert.True(Service.IsCommandMessage(_WM_COPYDATA));

        Assert.Equal([("BringIntoView", null)], Requests(Receive("SUITE_MAIN_WINDOW_BRING_INTO_VIEW")));
        Assert.Equal([("CollapseToTray", null)], Requests(Receive("SUITE_MAIN_WINDOW_COLLAPSE_TO_TRAY")));
        Assert.Equal([("Quit", null)], Requests(Receive("QUIT_APP")));
        Assert.Equal([("Shortcut", "Designer|7.2|app")], Requests(Receive("SUITE_START_SOFTWARE_APPLICATION\tDesigner|7.2|app")));
        Assert.Equal([("Protocol", "seltenix-software://open?file=C:\\a b.ptx")], Requests(Receive("SUITE_PROTOCOL_PROCESSING\tseltenix-software://open?file=C:\\a b.ptx")));
    }

    [Fact]
    public void OtherMessagesAreNoRequest()
    {
        // Only WM_COPYDATA carries a request; a settings change is not read.
        Assert.False(Service.IsCommandMessage(_WM_SETTINGCHANGE));

        // Text of another sender, and a request name that needs a payload but came without the
        // separator.
        Assert.Empty(Requests(Receive("OTHER_APP\tpayload")));
        Assert.Empty(Requests(Receive("SUITE_START_SOFTWARE_APPLICATION")));
    }
}
