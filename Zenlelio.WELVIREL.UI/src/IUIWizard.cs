/*
 * Wizard model exposing its pages and the selected page, with forward, backward and direct-jump
 * commands. Each direction has localized button text, an icon, a mode and a visibility flag. It
 * also offers secondary content, toolbar items, a tab-panel flag, a dimmed flag and a bool result,
 * and it raises Closed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIWizard : INotifyPropertyChanged
    {
        /// <summary>
        /// Declared as System.Action, so handlers receive no arguments.
        /// </summary>
        event System.Action Closed;

        bool OnClosing();

        IUILocalizationData Title { get; }

        bool IsEnabled { get; }

        IReadOnlyList<IUIWizardItem> Items { get; }

        IUIWizardItem SelectedItem { get; }

        ICommand ForwardCommand { get; }

        ICommand BackwardCommand { get; }

        /// <summary>
        /// Typed to IUIWizardItem, so the target page is passed as the command parameter.
        /// </summary>
        ICommand<IUIWizardItem> DirectActivateCommand { get; }

        IUILocalizationData ForwardButtonText { get; }

        IUILocalizationData BackwardButtonText { get; }

        /// <summary>
        /// Typed as System.Enum so any icon enumeration can be used.
        /// </summary>
        System.Enum ForwardButtonIcon { get; }

        System.Enum BackwardButtonIcon { get; }

        EUIWizardButtonMode ForwardButtonMode { get; }

        EUIWizardButtonMode BackwardButtonMode { get; }

        bool IsForwardButtonVisible { get; }

        bool IsBackwardButtonVisible { get; }

        IUIWizardItemSecondaryContent ItemSecondaryContent { get; }

        bool Result { get; }

        IEnumerable<IUIToolBarItem> ToolBarItems { get; }

        bool IsTabPanelVisible { get; }

        bool IsDimmed { get; }

    } // interface IUIWizard

    
} // namespace Zenlelio.WELVIREL.UI
