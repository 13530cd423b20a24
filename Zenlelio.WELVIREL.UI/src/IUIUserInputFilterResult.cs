/*
 * Result of filtering user input: whether the input is valid, and a message object.
 */
namespace Zenlelio.WELVIREL.UI
{

    public interface IUIUserInputFilterResult
    {
        bool IsValid
        {
            get;
        }

        object Message
        {
            get;
        }

    } // interface IUIUserInputFilterResult

} // namespace Zenlelio.WELVIREL.UI
