using System;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Event args for the NavigationStarting event.
/// </summary>
public sealed class WebBrowserNavigationStartingEventArgs: EventArgs
{
	/// <summary>
	/// Gets the to be loaded Uri.
	/// </summary>
	public string Uri { get; init; }

	/// <summary>
	/// Gets or sets a value indicating if the navigation is canceled.
	/// </summary>
	public bool Cancel { get; set; }
}
