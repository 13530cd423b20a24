/*
 * Secondary wizard content that exposes only an enabled flag, with change notification.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{

    public interface IUIWizardItemSecondaryContent : INotifyPropertyChanged
    {

        bool IsEnabled { get; }

    } // interface IUIWizardItemSecondaryContent

} // namespace Zenlelio.WELVIREL.UI
