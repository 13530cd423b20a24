/*
 * Builds a license feature from a connector feature by turning its version text into a version
 * range and clamping a negative license count to zero. Problems are recorded in WarningMessage
 * instead of being thrown. The constructor appends to whatever ParseVersionString has already put
 * there.
 */
namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
	using System;
	using Microsoft.Extensions.Logging;
	using System.Text.RegularExpressions;
	using Zenlelio.WELVIREL.Suite.Common;
	using Zenlelio.WELVIREL.Suite.Contracts.Services;
	using Zenlelio.WELVIREL.Suite.Resources;

	internal partial class ThalesLicenseFeature : ILicenseFeature
	{
		/// <summary>
		/// Passed to each VersionRange built while parsing, so it must be assigned before
		/// ParseVersionString runs.
		/// </summary>
		private readonly ILoggerFactory _LoggerFactory;

		public ThalesLicenseFeature(IThreadSafeSwlConnectorWrapper.IFeature feature, ILoggerFactory loggerFactory)
		{
			ArgumentNullException.ThrowIfNull(feature, nameof(feature));
			ArgumentNullException.ThrowIfNull(loggerFactory, nameof(loggerFactory));
			this._LoggerFactory = loggerFactory;

			this.ParseVersionString(feature.Version);
			// Falls back to localized unknown-version text when parsing left VersionRange null.
			this.DisplayVersion = this.VersionRange?.ToString() ?? ResourcesLocalization.Localize(LocalizationKey.UiLicenseProductVersionUnknown);
			this.Name = ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.Name);
			this.DisplayName = ThalesLicenseProductHelper.GetDefaultIfEmpty(
				string.IsNullOrWhiteSpace(feature.FeatureDisplayName) ? this.Name : feature.FeatureDisplayName
			);

			// A negative count gives Quantity 0 and is appended to any version warning; for
			// example, an empty version with -1 gives "Version is null or empty, Negative
			// Quantity: -1".
			if (feature.NumLicenses < 0)
			{
				(this.Quantity, this.WarningMessage) = (0, string.IsNullOrEmpty(this.WarningMessage) ? string.Empty : this.WarningMessage + ", ");
				this.WarningMessage += $"Negative Quantity: {feature.NumLicenses}";
				return;
			}

			this.Quantity = (uint)feature.NumLicenses;
		}


		private void ParseVersionString(string featureVersion)
		{
			if(!string.IsNullOrEmpty(featureVersion))
			{
				// Remove all non-digit, non-separator chars and any non-digit following a ".".
				var versionString = AllowedVersionCharRegex().Replace(featureVersion, string.Empty);
				// Braces become square brackets, so "{1.0,2.0)" turns into "[1.0,2.0)".
				versionString = versionString.Replace('{', '[').Replace('}', ']');

				// No separator but a single number => convert to <num>.0
				if (VersionNumberRegex().IsMatch(versionString))
				{
					// no "." => convert <num> to <num>.0
					versionString = !versionString.Contains('.', StringComparison.InvariantCultureIgnoreCase) ? versionString + ".0" : versionString;
				}

				// A plain version such as "7a" is stripped to "7", padded to "7.0" and wrapped as
				// "[7.0]". Text that Version cannot parse, such as a range, goes to VersionRange
				// as it is.
				VersionRange versionRange;
				// Some features have "fixed" versions like "2025x" => make it more "range-like"
				if (Version.TryParse(versionString, out var version))
				{
					versionRange = new VersionRange($"[{version}]", this._LoggerFactory);
				}
				else
				{
					versionRange = new VersionRange(versionString, this._LoggerFactory);
				}

				// An invalid range is discarded, and the raw input is kept in the warning,
				// replacing any earlier warning.
				if (versionRange.IsValid)
				{
					this.VersionRange = versionRange;
					return;
				}
	
				this.VersionRange = null;
				this.WarningMessage = "Invalid version string: " + featureVersion;
				return;
			}
	
			this.VersionRange = null;
			this.WarningMessage = "Version is null or empty";
		}

		/// <summary>
		/// Matches a single digit, or text that starts and ends with a digit; "1.2" matches but
		/// "[1.2]" does not.
		/// </summary>
		[GeneratedRegex(@"^\d(\d.*\d)?$")]
		private static partial Regex VersionNumberRegex();

		[GeneratedRegex(@"[^0-9.,\[\]\{\}\(\)]|(?<=\.)[^0-9]")]
		private static partial Regex AllowedVersionCharRegex();

		public string Name { get; }

		public string DisplayName { get; }

		public IVersionRange? VersionRange { get; private set; }

		public string DisplayVersion { get; }

		public uint Quantity { get; }

		public string? WarningMessage { get; private set; }
	}
}
