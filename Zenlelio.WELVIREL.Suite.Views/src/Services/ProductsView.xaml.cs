/*
 * Code-behind exported for IProductsUiContract into the ASSIGN_LICENSE_PRODUCTS_VIEW region; its
 * constructor only loads the content declared in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ViewExport(typeof(IProductsUiContract), ViewRegions.ASSIGN_LICENSE_PRODUCTS_VIEW)]
    [ExcludeFromCodeCoverage]
    public partial class ProductsView
    {
        #region Constructors

        public ProductsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
