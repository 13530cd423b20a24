using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Event arguments for a requested web resource.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class WebResourceRequestedEventArgs : EventArgs
{
	/// <summary>
	/// Gets the content stream.
	/// </summary>
	public Stream Content { get; init; }
}
