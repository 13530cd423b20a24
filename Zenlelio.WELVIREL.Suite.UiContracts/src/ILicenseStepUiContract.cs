namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseStepViewModel).
    /// </summary>
    public interface ILicenseStepUiContract : ICompositeStep
    {
    }
}
