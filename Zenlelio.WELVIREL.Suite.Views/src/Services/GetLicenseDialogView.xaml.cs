/*
 * Code-behind for the view exported for IGetLicenseDialogUiContract. The logger factory is
 * imported through the constructor, the content declared in XAML is loaded, and the creation of
 * the view is recorded at trace level.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{

    [ViewExport(typeof(IGetLicenseDialogUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class GetLicenseDialogView
    {
        private readonly ILogger<GetLicenseDialogView> _Logger;

        #region Constructors

        [System.ComponentModel.Composition.ImportingConstructor]
        public GetLicenseDialogView([System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            // The logger is built from the imported factory, with this view type as its category.
            _Logger = new Logger<GetLicenseDialogView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
