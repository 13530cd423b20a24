/*
 * Code-behind exported for IInstalledSoftwareItemUiContract under the
 * INSTALLED_SOFTWARE_ITEM_MAINTENANCE region. It is a sibling of the status item view, which uses
 * a different contract. MEF supplies the ILoggerFactory through the importing constructor, and the
 * view loads its markup and logs its creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareItemMaintenanceView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledSoftwareItemUiContract), ViewRegions.INSTALLED_SOFTWARE_ITEM_MAINTENANCE)]
    [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareItemMaintenanceView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareItemMaintenanceView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareItemMaintenanceView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareItemMaintenanceView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Loads the markup before the logger is set up, so the trace below follows a
            // successful load.
            InitializeComponent();

            // The category comes from this view's type, which lets its trace output be filtered on
            // its own.
            _Logger = new Logger<InstalledSoftwareItemMaintenanceView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
