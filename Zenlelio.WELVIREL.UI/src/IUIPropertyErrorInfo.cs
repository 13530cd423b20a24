/*
 * Pairs a caption with the error text for a property.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIPropertyErrorInfo
    {
        string Caption
        {
            get;
        }

        string Text
        {
            get;
        }

    } // interface IUIPropertyErrorInfo

} // namespace Zenlelio.WELVIREL.UI
