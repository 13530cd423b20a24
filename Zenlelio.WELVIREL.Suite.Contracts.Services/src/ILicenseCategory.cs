namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a license category of a software: its name and display names per culture.
/// </summary>
public interface ILicenseCategory : ISoftwareItemName
{
}
