namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model.
    /// </summary>
    public interface ILicenseOverviewUiContract : System.ComponentModel.INotifyPropertyChanged
    {
    }
}
