using System.ComponentModel;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// One licence ticket (key) of the licence keys dialog.
    /// </summary>
    public interface ILicenseTicket : INotifyPropertyChanged
    {
        string Key { get; }

        bool IsValid { get; }

        string ErrorMessage { get; }

        ICommand ManageCommand { get; }
    }
}
