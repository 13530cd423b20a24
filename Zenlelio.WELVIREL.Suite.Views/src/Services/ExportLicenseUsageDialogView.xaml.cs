/*
 * Code-behind for the view exported for IExportLicenseUsageDialogUiContract; its constructor only
 * loads the content declared in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{

    [ViewExport(typeof(IExportLicenseUsageDialogUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class ExportLicenseUsageDialogView
    {
        #region Constructors

        public ExportLicenseUsageDialogView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
