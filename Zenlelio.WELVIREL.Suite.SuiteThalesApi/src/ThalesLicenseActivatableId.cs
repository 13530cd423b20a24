/*
 * Holds a licensing identifier and optional extended details, and always reports Thales as its
 * technology.
 */
namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
	using Zenlelio.WELVIREL.Suite.Common;
	using Zenlelio.WELVIREL.Suite.Contracts.Services;

	internal class ThalesLicenseActivatableId : ILicenseActivatableId
	{
		public string Id { get; init; }

		public LicenseActivatableIdExtendedInfo? ExtendedInfo { get; init; }

		public LicenseTechnology Technology => LicenseTechnology.Thales;
	}
}
