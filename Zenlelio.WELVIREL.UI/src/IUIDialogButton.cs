/*
 * Dialog button whose command is typed to IDialogButtonViewModel, with flags marking it as the
 * default or cancel button.
 */
namespace Zenlelio.WELVIREL.UI
{

    public interface IUIDialogButton : IUIGenericButton<IDialogButtonViewModel>
    {
        bool IsDefault
        {
            get;
        }

        bool IsCancel
        {
            get;
        }

    } // interface IUIDialogButton

} // namespace Zenlelio.WELVIREL.UI
