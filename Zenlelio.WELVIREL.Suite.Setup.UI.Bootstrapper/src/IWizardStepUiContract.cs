/*
 * Describes one wizard step: a localized header and tooltip plus enabled and active flags, with
 * change notification.
 */
using System.ComponentModel;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    public interface IWizardStepUiContract : INotifyPropertyChanged
    {
        ILocalizationData Header { get; }

        ILocalizationData ToolTip { get; }

        bool IsEnabled { get; }

        bool IsActive { get; }
    }
}
