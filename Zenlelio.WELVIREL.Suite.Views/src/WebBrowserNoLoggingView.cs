/*
 * Web browser view exported under IWebBrowserUiContract for the no-logging region. It imports
 * every service the base constructor takes except a logger factory, and hands the base a
 * NullLoggerFactory instead, so loggers built from it discard their output; all other behavior
 * comes from WebBrowserView.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging.Abstractions;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

[ViewExport(typeof(IWebBrowserUiContract), ViewRegions.WEB_BROWSER_NO_LOGGING)]
[ExcludeFromCodeCoverage]
public class WebBrowserNoLoggingView : WebBrowserView
{
	[ImportingConstructor]
	public WebBrowserNoLoggingView([Import] IApplicationServiceContract applicationService, [Import] ISettingsServiceContract settingsService, [Import] IMainThreadServiceContract mainThreadService, [Import] IEnvironmentServiceContract environmentService, [Import] ICommandLineOptionsServiceContract commandLineOptionsService, [Import] IUIWeakEventListenerService weakEventListenerService, [Import] ILoginServiceContract loginService)
		: base(new NullLoggerFactory(), applicationService, settingsService, mainThreadService, environmentService, commandLineOptionsService, weakEventListenerService, loginService)
	{
	}
}
