using System;
using System.Collections.Generic;
using System.Globalization;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
	/// <summary>
	/// Represents a license product managed by the Thales license system.
	/// </summary>
	internal class ThalesLicenseProduct : ILicenseProduct
	{
		/// <summary>
		/// Gets the globally unique identifier of the license product.
		/// </summary>
		public Guid Guid { get; } = Guid.NewGuid();

		/// <summary>
		/// Initializes a new instance of the <see cref="ThalesLicenseProduct"/> class.
		/// </summary>
		/// <param name="feature">The feature information from the Thales license system.</param>
		/// <param name="features">The features provided by the license product.</param>
		/// <param name="isActive">Whether the license product is active.</param>
		public ThalesLicenseProduct(IThreadSafeSwlConnectorWrapper.IFeature feature, IReadOnlyList<ILicenseFeature> features, bool isActive = false)
		{
			if (feature == null)
			{
				throw new ArgumentNullException(nameof(feature));
			}

			// Features is checked before any other field is read, so a null list fails fast even
			// when the feature data itself is valid.
			this.Features = features ?? throw new ArgumentNullException(nameof(features));

			this.Version = ThalesLicenseProductHelper.VersionStringToVersion(feature.ProductVersion);
			// DisplayVersion keeps the raw product version text, while Version holds the parsed
			// form; an absent version shows as an empty string rather than a default.
			this.DisplayVersion = feature.ProductVersion ?? string.Empty;
			this.Name = ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.ProductName);
			// Cloud-lease and network flags are both read from the same licence mode text.
			this.IsCloudLease = ThalesLicenseProductHelper.GetIsCloudLease(feature.LicenseMode);
			this.IsNetwork = ThalesLicenseProductHelper.GetIsNetwork(feature.LicenseMode);
			this.Id = ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.ProductKey);
			this.EntitlementId = ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.EntitlementId);
			this.ActivationId = ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.ActivationId);

			DateTime expirtyDate = DateTime.MaxValue;
			// TryParse uses the current culture, so the same expiry text can parse on one machine
			// and fail on another; on failure it sets its out value to DateTime.MinValue anyway.
			if (!string.IsNullOrEmpty(feature.ExpiryDate) && !DateTime.TryParse(feature.ExpiryDate, out expirtyDate))
			{
				expirtyDate = DateTime.MinValue;
				WarningMessage = $"Invalid expiry date: {feature.ExpiryDate}";
			}

			// An absent expiry date means the licence never expires, so IsExpired stays false; an
			// unparseable one becomes DateTime.MinValue, so IsExpired always reports true and the
			// raw text is kept in WarningMessage.
			this.ExpiryDate = expirtyDate;
			// Lock criteria are derived after IsCloudLease is set because they depend on it, and
			// Type in turn depends on the lock criteria, so these three assignments must keep this
			// order.
			this.LockCriteria = ThalesLicenseProductHelper.GetLockCriteria(feature.LockCriteria, IsCloudLease);
			this.Type = ThalesLicenseProductHelper.GeLicenseType(feature.ProductName, LockCriteria);
			this.IsActive = isActive;
			// The entry under the LockCriteria label shows the activation identifier, not the
			// LockCriteria value; each entry pairs a localization key with the text shown beside
			// it.
			this.AdditionalValues =
			[
				(new ResourcesLocalizationData(LocalizationKey.LockCriteria), ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.ActivationId)),
				(new ResourcesLocalizationData(LocalizationKey.StartDate), ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.StartDate)),
				(new ResourcesLocalizationData(LocalizationKey.LicenseMode), ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.LicenseMode)),
				(new ResourcesLocalizationData(LocalizationKey.Source), ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.Source)),
				(new ResourcesLocalizationData(LocalizationKey.Consumed), ThalesLicenseProductHelper.GetDefaultIfEmpty(feature.Consumed.ToString(CultureInfo.InvariantCulture)))
			];
		}

		/// <summary>
		/// Returns true if the license is expired.
		/// </summary>
		public bool IsExpired() => this.ExpiryDate < DateTime.Now;

		/// <summary>
		/// Additional values of the license product.
		/// </summary>
		public IReadOnlyList<(ILocalizationData DisplayName, string Value)> AdditionalValues { get; }

		/// <summary>
		/// Gets the name of the license product.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the version of the license product.
		/// </summary>
		public Version Version { get; }

		/// <summary>
		/// Gets the display version of the license product.
		/// </summary>
		public string DisplayVersion { get; }

		/// <summary>
		/// Gets the type of the license.
		/// </summary>
		public LicenseType Type { get; }

		/// <summary>
		/// Gets the underlying license technology.
		/// </summary>
		public LicenseTechnology Technology => LicenseTechnology.Thales;

		/// <summary>
		/// Gets the license lock criteria.
		/// </summary>
		public LicenseLockCriteria LockCriteria { get; }

		/// <summary>
		/// Gets a whether the license is a cloud lease license.
		/// </summary>
		public bool IsCloudLease { get; }

		/// <summary>
		/// Gets a whether the license is a network license.
		/// </summary>
		public bool IsNetwork { get; }

		/// <summary>
		/// Gets the id of the license product.
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// Gets the id of the entitlement.
		/// </summary>
		public string EntitlementId { get; }

		/// <summary>
		/// Gets a identifier of the activation.
		/// Strile Key for SWL, Activation Id for SL.
		/// </summary>
		public string ActivationId { get; }

		/// <summary>
		/// Gets the expiry date of the license product.
		/// </summary>
		public DateTime ExpiryDate { get; }

		/// <summary>
		/// Whether the license product is currently active on this system.
		/// </summary>
		public bool IsActive { get; }

		/// <summary>
		/// Gets the list of license features provided by the license product.
		/// </summary>
		public IReadOnlyList<ILicenseFeature> Features { get; }

		/// <summary>
		/// Gets the warning message associated with the license product.
		/// </summary>
		public string WarningMessage { get; }
	}
}
