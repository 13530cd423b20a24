using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseAdditionalValueViewModel).
    /// </summary>
    public interface ILicenseAdditionalValueUiContract
    {
        ILocalizationData Name { get; }

        string Value { get; }
    }
}
