/*
 * Describes the wizard shell a view binds to: the step list and selected step, plus forward,
 * backward and direct-jump commands. For each navigation button it gives localized text, an icon
 * typed as Enum, visibility and mode. It also exposes a custom area, enabled and dialog-visible
 * flags, the shared setup model, and the bundle name and version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    public interface IWizardUiContract : INotifyPropertyChanged
    {
        IWizardStepUiContract SelectedItem { get; }

        IReadOnlyList<IWizardStepUiContract> Items { get; }

        ICommand ForwardCommand { get; }

        ICommand BackwardCommand { get; }

        ICommand<IWizardStepUiContract> DirectActivateCommand { get; }

        ILocalizationData ForwardButtonText { get; }

        ILocalizationData BackwardButtonText { get; }

        Enum ForwardButtonIcon { get; }

        Enum BackwardButtonIcon { get; }

        bool IsForwardButtonVisible { get; }

        bool IsBackwardButtonVisible { get; }

        EButtonMode ForwardButtonMode { get; }

        EButtonMode BackwardButtonMode { get; }

        IWizardCustomAreaUiContract CustomArea { get; }

        bool IsEnabled { get; }

        bool IsDialogVisible { get; set; }

        ISuiteSetupModel Model { get; }

        string BundleName { get; }

        /// <summary>
        /// Nullable, so the version can be missing while the name cannot.
        /// </summary>
        string? BundleVersion { get; }
    }
}
