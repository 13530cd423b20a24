/*
 * Describes a wizard custom area whose enabled state raises change notifications.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    public interface IWizardCustomAreaUiContract : INotifyPropertyChanged
    {
        bool IsEnabled { get; }
    }
}
