namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An overlay shown over the main area.
    /// </summary>
    public interface IUIMainAreaOverlay : IUIItem
    {
        /// <summary>
        /// Identifies the overlay; the main area keeps one entry per id.
        /// </summary>
        System.Guid Id
        {
            get;
        }

    } // interface IUIMainAreaOverlay

} // namespace Zenlelio.WELVIREL.UI
