/*
 * Wizard page entry with a localized header, a tooltip and read-only selected, enabled and visited
 * flags.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{

    public interface IUIWizardItem : INotifyPropertyChanged
    {
        IUILocalizationData Header { get; }

        object ToolTip { get; }

        bool IsSelected { get; }

        bool IsEnabled { get; }

        bool Visited { get; }

    } // interface IUIWizardItem

} // namespace Zenlelio.WELVIREL.UI
