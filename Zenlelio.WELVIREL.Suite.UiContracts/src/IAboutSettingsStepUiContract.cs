namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AboutSettingsStepViewModel).
    /// </summary>
    public interface IAboutSettingsStepUiContract : ISettingsStepItem
    {
        string ProductName { get; }

        string ProductVersion { get; }

        string ApiServerVersion { get; }

        string CopyrightYear { get; }

        string ThirdPartyLicenseText { get; }

        string FrameworkAgreementFilePath { get; }
    }
}
