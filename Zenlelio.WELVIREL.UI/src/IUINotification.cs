/*
 * A message that also offers a sequence of notification buttons.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUINotification : IUIMessage
    {
        IEnumerable<IUINotificationButton> Buttons
        {
            get;
        }

    } // interface IUINotification

} // namespace Zenlelio.WELVIREL.UI
