namespace Zenlelio.WELVIREL.UI
{

    public interface IUIWizardDialog
    {

        /// <summary>
        /// Nullable result of a modal dialog.
        /// </summary>
        bool? ShowDialog();

        IUIWizard Wizard { get; set; }

        // true: window will be focused automatically again after closing.
        bool ActivateMainWindowOnClose { get; set; }

    } // interface IUIWizardDialog

} // namespace Zenlelio.WELVIREL.UI
