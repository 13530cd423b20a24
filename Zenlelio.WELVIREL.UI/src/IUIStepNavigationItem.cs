namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A step of a step navigation; steps with equal content are the same step.
    /// </summary>
    public interface IUIStepNavigationItem : IUIContentItem, IUIItem
    {
    } // interface IUIStepNavigationItem

} // namespace Zenlelio.WELVIREL.UI
