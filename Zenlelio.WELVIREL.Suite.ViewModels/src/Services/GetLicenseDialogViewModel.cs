/*
 * Modal dialog that shows a store page in an embedded browser and returns an activation key as its
 * string result. While the dialog is shown a clipboard monitor runs, and when it reports
 * activation data the key becomes Result and the dialog closes on the main thread. The browser
 * view model is created lazily on first access, and UpdateStoreUrl points it at a store page for a
 * given product.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.ComponentModel.Composition;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

[ViewModelExport(typeof(IGetLicenseDialogUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class GetLicenseDialogViewModel : SuiteModalDialogViewModel<string>, IGetLicenseDialogUiContract
{
    private readonly IClipboardActivationDataMonitorServiceContract _ClipboardActivationDataMonitorService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private IWebBrowserUiContract _Browser;
    private readonly ILogger<GetLicenseDialogViewModel> _Logger;

    [ImportingConstructor]
    public GetLicenseDialogViewModel(ISuiteDialogServiceExContract dialogService, IClipboardActivationDataMonitorServiceContract clipboardActivationDataMonitorService, ISimpleComponentModelServiceContract simpleComponentModelService, IMainThreadServiceContract mainThreadService, ILoggerFactory loggerFactory)
        : base(dialogService)
    {
        _ClipboardActivationDataMonitorService = clipboardActivationDataMonitorService;
        _SimpleComponentModelService = simpleComponentModelService;
        _MainThreadService = mainThreadService;
        _Logger = new Logger<GetLicenseDialogViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

    public IWebBrowserUiContract Browser => _Browser ?? (_Browser = CreateBrowser());

    public void UpdateStoreUrl(string storeBaseUrl, string storeProductId)
    {
        // Replaces the "{storeProductID}" placeholder, case-sensitively, with the product id; for
        // example "base/{storeProductID}" with id "42" becomes "base/42". Reading Browser here
        // creates the browser if it does not exist yet.
        Browser.Url = storeBaseUrl.Replace("{storeProductID}", storeProductId, StringComparison.InvariantCulture);
    }

    protected override void OnShowModal()
    {
        // Monitoring starts only once the dialog is shown, and OnClosing disposes the monitor
        // before the base closing logic runs.
        _ClipboardActivationDataMonitorService.Start(ActivationDataReceived);
    }

    protected override bool OnClosing()
    {
        _ClipboardActivationDataMonitorService.Dispose();
        return base.OnClosing();
    }

    private IWebBrowserUiContract CreateBrowser()
    {
        // Resolves the browser through the component model service with positional arguments; it
        // starts on about:blank until UpdateStoreUrl sets a page.
        return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IWebBrowserUiContract>()
            .AddLazyParameter("about:blank") // Url
            .AddLazyParameter(false) // EnableScriptErrorsDialog
            .AddLazyParameter(true) // EnableCloseButton
            .AddLazyParameter(WebBrowserDownloadLocation.SuiteTemp) // DownloadLocation
            .AddLazyParameter(false) // IsFallbackEnabled
            .AddLazyParameter(false) // IsPreFetcherEnabled
            .AddLazyParameter<IList<string>>(new List<string>()) // AdditionalSchemas
            .LazyInitialize();
    }

    private void ActivationDataReceived(string activationKey)
    {
        Result = activationKey;
        // Close is queued at ApplicationIdle priority on the main thread instead of being called
        // directly, after Result already holds the key.
        _MainThreadService.Invoke(Close, MainThreadPriority.ApplicationIdle);
    }
}
