namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// A message with text and either a standard or custom icon.
    /// </summary>
    public interface IUIMessage : IUIMessageInfo
    {
        string Text
        {
            get;
        }

        /// <summary>
        /// Standard icon; CustomIcon holds a free enum icon instead.
        /// </summary>
        EUIMessageBoxIcon Icon
        {
            get;
        }

        /// <summary>
        /// Can be EUIButtonObjectIcons, EUIButtonUnitIcons or EUIButtonIcons
        /// </summary>
        System.Enum CustomIcon
        {
            get;
        }

    } // interface IUIMessage

} // namespace Zenlelio.WELVIREL.UI
