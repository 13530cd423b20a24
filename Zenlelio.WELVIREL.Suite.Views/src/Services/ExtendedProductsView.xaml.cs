/*
 * Code-behind exported for IAssignLicenseWizardItemUiContract into the
 * ASSIGN_LICENSE_EXTENDED_PRODUCTS_VIEW region; its constructor only loads the content declared in
 * XAML.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ViewExport(typeof(IAssignLicenseWizardItemUiContract), ViewRegions.ASSIGN_LICENSE_EXTENDED_PRODUCTS_VIEW)]
    [ExcludeFromCodeCoverage]
    public partial class ExtendedProductsView
    {
        #region Constructors

        public ExtendedProductsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
