/*
 * Code-behind for a view that shares IInstalledSoftwareItemUiContract with the apps, drivers,
 * maintenance, tools and item views. It differs from them only in the
 * INSTALLED_SOFTWARE_ITEM_CONFIGURATIONS region it is exported under. MEF creates it with an
 * ILoggerFactory.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareItemConfigurationsView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledSoftwareItemUiContract), ViewRegions.INSTALLED_SOFTWARE_ITEM_CONFIGURATIONS)] [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareItemConfigurationsView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareItemConfigurationsView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareItemConfigurationsView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareItemConfigurationsView(
            [Import] ILoggerFactory loggerFactory)
        {
            // This must run before the trace call, so the message marks a view whose markup is
            // fully built.
            InitializeComponent();

            _Logger = new Logger<InstalledSoftwareItemConfigurationsView>(loggerFactory);
            // Logged at trace level, so the message appears only when logging is configured that
            // low.
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
