namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model.
    /// </summary>
    public interface ILicenseActivatableProductUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string Id { get; }

        bool Activate { get; set; }
    }
}
