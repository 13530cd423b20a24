/*
 * Code-behind for the license step's secondary menu, exported for the license step contract with
 * IHeadered as the second export argument. The container builds it through the importing
 * constructor, which loads the XAML, creates a logger from the supplied factory and traces the
 * creation.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.LicenseManagement
{

    /// <summary>
    /// Interaction logic for SecondaryMenuLicenseStepView.xaml
    /// </summary>
    [ViewExport(typeof(ILicenseStepUiContract), typeof(IHeadered))]
    [ExcludeFromCodeCoverage]
    public partial class SecondaryMenuLicenseStepView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<SecondaryMenuLicenseStepView> _Logger;
        #endregion
        #region Constructors
        [ImportingConstructor]
        public SecondaryMenuLicenseStepView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<SecondaryMenuLicenseStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
