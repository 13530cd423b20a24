/*
 * Base view model for a wizard item's secondary content, with an enabled flag that starts true, is
 * changed through a protected setter and raises change notification.
 */
namespace Zenlelio.WELVIREL.UI
{
    public abstract class UIWizardItemSecondaryContentViewModel : UIViewModel, IUIWizardItemSecondaryContent
    {
        private bool _IsEnabled = true;

        protected UIWizardItemSecondaryContentViewModel() { }

        public bool IsEnabled
        {
            get { return this._IsEnabled; }
            protected set { this.SetProperty(ref this._IsEnabled, value); }
        }
    }
}
