/*
 * Code-behind for the active software installation step. It is exported against its UI contract,
 * and the composition container builds it through the importing constructor, which loads the XAML
 * and logs that the view was created.
 */
using Microsoft.Extensions.Logging;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for ActiveSoftwareInstallationView.xaml
    /// </summary>
    [ViewExport(typeof(IActiveSoftwareInstallationUiContract), null)]
    [ExcludeFromCodeCoverage]
    public partial class ActiveSoftwareInstallationView : AutomationUserControl
    {
        #region Fields
        private readonly ILogger<ActiveSoftwareInstallationView> _Logger;
        #endregion
        #region Constructors
        [ImportingConstructor]
        public ActiveSoftwareInstallationView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            // Logger<T> takes its category name from the view type, so trace output can be
            // filtered per view.
            _Logger = new Logger<ActiveSoftwareInstallationView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion
    }
}
