namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a license section of a software, the general grouping of its licenses.
/// </summary>
public interface ILicenseSection : ISoftwareItemName
{
}
