namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A step nested in the login step; the login step collects every contract derived from this
    /// one and orders them by Index.
    /// </summary>
    public interface ILoginItemStep : IStep
    {
    }
}
