namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A step nested in the licence management step; that step collects every contract derived
    /// from this one and orders them by Index.
    /// </summary>
    public interface ILicenseItemStep : IStep
    {
    }
}
