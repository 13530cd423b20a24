/*
 * Code-behind for the manage-licenses step, exported for its step UI contract with no region
 * argument. The container calls the importing constructor with a logger factory; the constructor
 * loads the XAML first, then creates the logger and traces the creation.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.LicenseManagement
{

    /// <summary>
    /// Interaction logic for ManageLicensesStepView.xaml
    /// </summary>
    [ViewExport(typeof(IManageLicenseStepUiContract), null)]
    [ExcludeFromCodeCoverage]
    public partial class ManageLicensesStepView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<ManageLicensesStepView> _Logger;
        #endregion
        #region Constructors
        [ImportingConstructor]
        public ManageLicensesStepView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<ManageLicensesStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
