/*
 * Exposes one read-only object as extended content.
 */
namespace Zenlelio.WELVIREL.UI
{

    public interface IUIExtendedContent
    {
        object ExtendedContent
        {
            get;
        }

    } // interface IUIExtendedContent

} // namespace Zenlelio.WELVIREL.UI
