/*
 * Notifications view, exported for INotificationsUiContract. Its constructor loads the view's
 * markup, builds a typed logger from the imported factory and writes a trace entry on creation, so
 * the logger is not available while the markup loads.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

[ViewExport(typeof(INotificationsUiContract))]
[ExcludeFromCodeCoverage]
public partial class NotificationsView : AutomationUserControl
{
	private readonly ILogger<NotificationsView> _Logger;

	[ImportingConstructor]
	public NotificationsView([Import] ILoggerFactory loggerFactory)
	{
		InitializeComponent();
		_Logger = new Logger<NotificationsView>(loggerFactory);
		_Logger.LogTrace("View is created");
	}
}
