/*
 * Defines the small modal dialog that explains the product-invoking shortcut. It shows a localized
 * caption and body text and offers a single button. That button closes the dialog through the base
 * class's Close. The dialog is exported through ViewModelExport under
 * IAboutShortcutDialogUiContract, and its constructor passes the dialog service to the base class.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    using Zenlelio.WELVIREL.Suite.UiContracts;
    using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
    using Zenlelio.WELVIREL.Suite.Resources;
    using Zenlelio.WELVIREL.UI;
    using System.Diagnostics.CodeAnalysis;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.Globalization;

    [ViewModelExport(typeof(IAboutShortcutDialogUiContract))]
    [ExcludeFromCodeCoverage(Justification = "There is no need to test getter and setter")]
    internal sealed class AboutShortcutDialogViewModel : SuiteModalDialogViewModel<bool>, IAboutShortcutDialogUiContract
    {
        #region Constructor

        [ImportingConstructor]
        public AboutShortcutDialogViewModel(ISuiteDialogServiceExContract suiteDialogService)
            : base(suiteDialogService)
        {
            // The dialog has exactly one button. Its label is localized with
            // CultureInfo.CurrentCulture, and pressing it calls Close while ignoring the command
            // argument.
            Buttons =
            [
                new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.STRINGS_CANCEL, CultureInfo.CurrentCulture), _ => Close())
            ];
        }

        #endregion

        #region IAboutShortcutDialogUiContract implementation

        public override string Caption
        {
            // Caption and Text are looked up again on each read, using
            // CultureInfo.CurrentUICulture, so they follow the culture in effect when bound.
            get { return ResourcesLocalization.Localize(LocalizationKey.STRINGS_PRODUCT_INVOKE_SHORTCUT, CultureInfo.CurrentUICulture); }
        }

        public string Text
        {
            get { return ResourcesLocalization.Localize(LocalizationKey.STRINGS_ZQS_WILL_LOAD_PROCESS_IN_MIN, CultureInfo.CurrentUICulture); }
        }

        public override IList<IUIDialogButton> Buttons { get; }

        #endregion
    }
}
