namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Holds the state a control keeps for its view model.
    /// </summary>
    public interface IUIControlStateContainer
    {
    } // interface IUIControlStateContainer

} // namespace Zenlelio.WELVIREL.UI
