/*
 * Code-behind for the edit-profile login step, exported for its step UI contract with no region
 * argument. The container calls the importing constructor with a logger factory; the constructor
 * loads the XAML, then creates the view's logger and traces the creation.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Login
{

    /// <summary>
    /// Interaction logic for EditProfileStepView.xaml
    /// </summary>
    [ViewExport(typeof(IEditProfileStepUiContract), null)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class EditProfileStepView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<EditProfileStepView> _Logger;
        #endregion
        #region Constructors
        [ImportingConstructor]
        public EditProfileStepView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<EditProfileStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
