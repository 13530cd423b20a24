/*
 * Main view model contract: BringToFront, a settable onboarding flag, read-only agreement and
 * dialog flags, and property change notices.
 */
using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface IMainViewModelExContract : INotifyPropertyChanged
    {
        #region Methods
        void BringToFront();

        #endregion Methods

        #region Properties

        bool IsOnboardingVisible { get; set; }

        bool IsFrameworkAgreementVisible { get; }

        bool IsDialogVisible { get; }

        #endregion Properties
    }
}
