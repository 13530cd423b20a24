/*
 * Code-behind for the login step view, exported for its UI contract with no region argument. The
 * container builds it through the importing constructor, which loads the XAML, then creates a
 * logger from the given factory and traces the creation.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Login
{

    /// <summary>
    /// Interaction logic for LoginLoginStepView.xaml
    /// </summary>
    [ViewExport(typeof(ILoginLoginStepUiContract), null)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class LoginLoginStepView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<LoginLoginStepView> _Logger;
        #endregion
        #region Constructors
        [ImportingConstructor]
        public LoginLoginStepView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<LoginLoginStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
