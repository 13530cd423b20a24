/*
 * Code-behind for the login step's secondary menu, exported for the login step contract with
 * IHeadered as the second export argument. The importing constructor is called by the container;
 * it loads the XAML, creates a logger from the supplied factory and traces the creation.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Login
{

    /// <summary>
    /// Interaction logic for SecondaryMenuLoginStepView.xaml
    /// </summary>
    [ViewExport(typeof(ILoginStepUiContract), typeof(IHeadered))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class SecondaryMenuLoginStepView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<SecondaryMenuLoginStepView> _Logger;
        #endregion
        #region Constructors
        [ImportingConstructor]
        public SecondaryMenuLoginStepView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<SecondaryMenuLoginStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
