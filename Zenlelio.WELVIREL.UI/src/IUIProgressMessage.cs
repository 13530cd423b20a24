/*
 * Message info with an optional percentage held as a nullable byte.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIProgressMessage : IUIMessageInfo
    {
        byte? Percentage
        {
            get;
        }

    } // interface IUIProgressMessage

} // namespace Zenlelio.WELVIREL.UI
