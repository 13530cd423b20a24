/*
 * Lays out the wizard page for entering activation codes: a settable code with a localized
 * validation message that may be null, an add command, the list of activatable products, and flags
 * for initialization, adding and being online.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (EnterLicenseWizardItemViewModel).
    /// </summary>
    public interface IEnterLicenseWizardItemUiContract : IUIWizardItem
    {
        string ActivationCode { get; set; }

        ILocalizationData? InvalidActivationCodeMessage { get; }

        ICommand AddActivationCodeCommand { get; }

        /// <summary>
        /// Each entry has an Id and a settable Activate flag, so products can be chosen one by one.
        /// </summary>
        IReadOnlyList<ILicenseActivatableProductUiContract> ActivationCodes { get; }

        bool HasWibuActivationCodes { get; }

        bool HasExtendedInfoItems { get; }

        bool IsInitialized { get; }

        bool AddingActivationCode { get; }

        bool IsOnline { get; }
    }
}
