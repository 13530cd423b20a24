/*
 * Message-box button whose command is typed to IUIMessageBox, so it receives the box as its
 * parameter; it also has a button type and a standard action value.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIMessageBoxButton : IUINotificationButton
    {
        ICommand<IUIMessageBox> Command
        {
            get;
        }

        EUIMessageBoxButton Type
        {
            get;
        }

        EUIMessageBoxButtonStandardAction StandardAction
        {
            get;
        }

    } // interface IUIMessageBoxButton

} // namespace Zenlelio.WELVIREL.UI
