using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareConfigurationItemView"/>.xaml
    /// </summary>
    // Priority is empty/null because we would like to set it in the parent.
    [ViewExport(typeof(IInstalledConfigurationItemUiContract), null)] [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareConfigurationItemView : AutomationUserControl
    {
        #region Fields

        /// <summary>
        /// Typed logger, so trace entries from this view carry its own category name.
        /// </summary>
        private readonly ILogger<InstalledSoftwareConfigurationItemView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareConfigurationItemView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareConfigurationItemView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Builds the XAML tree before the logger is set up, so the view is complete when the
            // creation is logged.
            InitializeComponent();

            _Logger = new Logger<InstalledSoftwareConfigurationItemView>(loggerFactory);
            // Written only after the control is built, so this trace entry shows that construction
            // finished.
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
