namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

#nullable disable
/// <summary>
/// An entered activation code that has no product details (a key resolved without extended
/// information). It is always activated; it can only be deleted.
/// </summary>
internal class SimpleLicenseActivatableProductViewModel : UIViewModel, ILicenseActivatableProductUiContract
{
    private readonly ILicenseActivatableId _ActivatableId;

    public SimpleLicenseActivatableProductViewModel(ILicenseActivatableId activatableId, Action<ILicenseActivatableProductUiContract> onDelete)
    {
        _ActivatableId = activatableId ?? throw new ArgumentNullException(nameof(activatableId));
        ArgumentNullException.ThrowIfNull(onDelete);
        DeleteCommand = new DelegateCommand(() => onDelete(this));
    }

    public string Id => _ActivatableId.Id;

    public bool Activate { get; set; } = true;

    public ICommand DeleteCommand { get; }
}
