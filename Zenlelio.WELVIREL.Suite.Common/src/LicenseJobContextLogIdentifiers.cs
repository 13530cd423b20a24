using System;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Log Identifier for Licensing Functions.
/// </summary>
internal static class LicenseJobContextLogIdentifiers
{
	/// <summary>
	/// Id for logging of atomic license refreshes.
	/// </summary>
	public static readonly Guid LicenseRefreshLogID = Guid.NewGuid();
}
