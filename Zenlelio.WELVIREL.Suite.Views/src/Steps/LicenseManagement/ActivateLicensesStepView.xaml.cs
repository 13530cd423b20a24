using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.LicenseManagement
{

    /// <summary>
    /// Interaction logic for ActivateLicensesStepView.xaml
    /// </summary>
    [ViewExport(typeof(IActivateLicenseStepUiContract), null)]
    [ExcludeFromCodeCoverage]
    public partial class ActivateLicensesStepView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<ActivateLicensesStepView> _Logger;
        #endregion
        #region Constructors
        /// <summary>
        /// MEF builds this view for the licence activation contract and supplies the logger
        /// factory. It has no second export type.
        /// </summary>
        [ImportingConstructor]
        public ActivateLicensesStepView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<ActivateLicensesStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
