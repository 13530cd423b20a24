/*
 * Message box contract: ShowUIMessageBox takes instruction, text, button and icon and returns the
 * result, while CreateUIMessageBox returns an IUIMessageBox.
 */
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ISuiteMessageBoxDialogServiceContract
    {
        #region Methods

        EUIMessageBoxResult ShowUIMessageBox(string instruction, string text, EUIMessageBoxButton button, EUIMessageBoxIcon icon);

        IUIMessageBox CreateUIMessageBox();

        #endregion Methods
    }
}
