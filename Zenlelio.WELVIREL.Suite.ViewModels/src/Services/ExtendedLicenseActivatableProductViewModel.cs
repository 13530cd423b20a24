namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

#nullable disable
/// <summary>
/// One product of an entered activation code with product details. Its Activate choice is kept on
/// the product and reported to the wizard page, which allows going on only while one is chosen.
/// </summary>
internal class ExtendedLicenseActivatableProductViewModel : UIViewModel, ILicenseActivatableProductUiContract
{
    private readonly ILicenseActivatableProduct _Product;
    private readonly Action<bool> _OnActivateChanged;

    public ExtendedLicenseActivatableProductViewModel(ILicenseActivatableProduct product, Action<ILicenseActivatableProductUiContract> onDelete, Action<bool> onActivateChanged)
    {
        _Product = product ?? throw new ArgumentNullException(nameof(product));
        _OnActivateChanged = onActivateChanged ?? throw new ArgumentNullException(nameof(onActivateChanged));
        ArgumentNullException.ThrowIfNull(onDelete);
        DeleteCommand = new DelegateCommand(() => onDelete(this));
    }

    public string Id => _Product.Id;

    public bool Activate
    {
        get => _Product.Activate;
        set
        {
            if (_Product.Activate == value)
            {
                return;
            }

            _Product.Activate = value;
            OnPropertyChanged();
            _OnActivateChanged(value);
        }
    }

    public ICommand DeleteCommand { get; }
}
