namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// The view's side of IInstalledApplicationsStepAreaUiContract: the view hands the view model
    /// the action that scrolls its list to the top.
    /// </summary>
    public interface IInstalledApplicationsStepAreaUiContractInverse : IInstalledApplicationsStepAreaUiContract
    {
        Action ScrollToTopFunc { set; }
    }
}
