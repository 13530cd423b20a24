/*
 * Code-behind for the license details content, exported for the license product contract into the
 * license-details region. Besides loading its XAML, it turns the mouse back button into a close
 * request on the bound view model.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.LicenseManagement
{

    /// <summary>
    /// Interaction logic for LicenseDetailsView.xaml
    /// </summary>
    [ViewExport(typeof(ILicenseProductUiContract), ViewRegions.CONTENT_LICENSE_DETAILS)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class LicenseDetailsView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<ManageLicensesStepView> _Logger;
        #endregion

        #region Constructors

        [ImportingConstructor]
        public LicenseDetailsView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();
            // Subscribed on the whole control, so a back-button press anywhere over the details
            // view reaches the handler.
            MouseDown += OnMouseDown;
            _Logger = new Logger<ManageLicensesStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // XButton1 is the first extra mouse button. The command runs with no parameter, and
            // CanExecute is not consulted. Nothing happens if DataContext is not the license
            // product contract or the command is null.
            if (e.ChangedButton == MouseButton.XButton1)
            {
                (DataContext as ILicenseProductUiContract)?.CloseLicenseDetailsCommand?.Execute(null);
            }
        }
        #endregion
    }
}
