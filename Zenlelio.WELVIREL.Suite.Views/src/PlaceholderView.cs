/*
 * Placeholder view, exported under IHeadered. Its constructor loads the markup, builds a typed
 * logger from the imported logger factory, and records a trace entry once creation is done.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

[ViewExport(typeof(IHeadered))]
[ExcludeFromCodeCoverage]
public partial class PlaceholderView : AutomationUserControl
{
	private readonly ILogger<PlaceholderView> _Logger;

	[ImportingConstructor]
	public PlaceholderView([Import] ILoggerFactory loggerFactory)
	{
		InitializeComponent();
		_Logger = new Logger<PlaceholderView>(loggerFactory);
		_Logger.LogTrace("View is created");
	}
}
