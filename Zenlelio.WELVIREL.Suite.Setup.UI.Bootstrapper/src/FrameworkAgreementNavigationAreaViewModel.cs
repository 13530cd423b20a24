/*
 * Holds two bindable flags for a custom area in the wizard's navigation bar: whether the framework
 * agreement has been accepted, and whether the area is enabled. Both setters go through
 * SetProperty from the UIViewModel base, so bound views are notified whenever either value
 * changes.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// ViewModel to accept framework agreement in wizard navigation bar.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Contains no logic which can be tested by unit tests.")]
    internal class FrameworkAgreementNavigationAreaViewModel : UIViewModel, IWizardCustomAreaUiContract
    {
        private bool _HasFrameworkAgreementAccepted;
        /// <inheritdoc />
        public bool HasFrameworkAgreementAccepted
        {
            get
            {
                return _HasFrameworkAgreementAccepted;
            }
            set { SetProperty(ref _HasFrameworkAgreementAccepted, value); }
        }

        private bool _IsEnabled;
        /// <inheritdoc />
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }
    }
}
