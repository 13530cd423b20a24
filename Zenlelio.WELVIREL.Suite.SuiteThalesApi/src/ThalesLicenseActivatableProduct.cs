/*
 * Builds an activatable product from a connector item in the constructor by copying and converting
 * its fields. Problems are collected in ErrorMessage, and the only throw is for a null item.
 */
namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi;

using System;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

internal class ThalesLicenseActivatableProduct : ILicenseActivatableProduct
{
	/// <summary>
	/// Stays empty unless the item had no product key or had Unknown lock criteria.
	/// </summary>
	public string ErrorMessage { get; set; } = string.Empty;

	public ThalesLicenseActivatableProduct(IThreadSafeSwlConnectorWrapper.ActivatableItem activatableItem)
	{
		ArgumentNullException.ThrowIfNull(activatableItem);

		this.Version = ThalesLicenseProductHelper.VersionStringToVersion(activatableItem.ProductVersion);
		this.DisplayVersion = activatableItem.ProductVersion;
		this.Name = activatableItem.ProductName;
		this.IsCloudLease = ThalesLicenseProductHelper.GetIsCloudLease(activatableItem.LicenseMode);
		this.IsNetwork = ThalesLicenseProductHelper.GetIsNetwork(activatableItem.LicenseMode);
		this.EntitlementId = activatableItem.EntitlementId;
		// A blank product key leaves Id null and records the problem instead.
		if (string.IsNullOrWhiteSpace(activatableItem.ProductKey))
		{
			ErrorMessage += "Missing product key";
		}
		else
		{
			this.Id = activatableItem.ProductKey;
		}

		this.LockCriteria = activatableItem.LockCriteria;
		if (this.LockCriteria == LicenseLockCriteria.Unknown)
		{
			// Messages are joined with ", ": a missing key together with Unknown lock criteria
			// gives "Missing product key, Invalid LicenseBindings".
			if (!string.IsNullOrEmpty(ErrorMessage))
			{
				ErrorMessage += ", ";
			}
			ErrorMessage += "Invalid LicenseBindings";
		}

		// The type depends on LockCriteria, so LockCriteria has to be assigned before this line.
		this.Type = ThalesLicenseProductHelper.GeLicenseType(activatableItem.ProductName, this.LockCriteria);

		// Every product starts selected for activation; the setter lets callers clear the
		// selection.
		this.Activate = true;
	}

	public string Name { get; }

	public Version Version { get; }
	public string DisplayVersion { get; }

	public LicenseType Type { get; }

	public Suite.Common.LicenseTechnology Technology => LicenseTechnology.Thales;

	public bool IsCloudLease { get; }
	public bool IsNetwork { get; }

	public string? Id { get; }

	public string EntitlementId { get; }

	public string ActivationId { get; }
	/// <summary>
	/// A new Guid is created for each instance, so two products built from the same item get
	/// different Guids.
	/// </summary>
	public Guid Guid { get; } = Guid.NewGuid();

	public LicenseLockCriteria LockCriteria { get; }

	public bool Activate { get; set; }
}
