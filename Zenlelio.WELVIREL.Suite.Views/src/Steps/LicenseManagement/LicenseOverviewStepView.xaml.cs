/*
 * Code-behind for the license overview step, exported for its step UI contract with no region
 * argument. The composition container builds it through the importing constructor, which loads the
 * XAML, then creates the view's logger and writes a creation trace.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.LicenseManagement
{

    /// <summary>
    /// Interaction logic for LicenseOverviewStepView.xaml
    /// </summary>
    [ViewExport(typeof(ILicenseOverviewStepUiContract), null)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class LicenseOverviewStepView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<LicenseOverviewStepView> _Logger;
        #endregion
        #region Constructors
        [ImportingConstructor]
        public LicenseOverviewStepView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<LicenseOverviewStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
