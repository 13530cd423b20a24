/*
 * Code-behind that ViewExport pairs with IMaintenanceStatusItemUiContract and the
 * INSTALLED_SOFTWARE_ITEM_MAINTENANCE_STATUS_ITEM region. This sets it apart from the views that
 * use the installed-software item contract. MEF constructs it through the importing constructor,
 * and the constructor loads its markup and logs creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareItemMaintenanceStatusItemView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IMaintenanceStatusItemUiContract), ViewRegions.INSTALLED_SOFTWARE_ITEM_MAINTENANCE_STATUS_ITEM)]
    [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareItemMaintenanceStatusItemView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareItemMaintenanceStatusItemView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareItemMaintenanceStatusItemView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareItemMaintenanceStatusItemView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Runs first, so the named elements from the markup exist before anything else in the
            // constructor.
            InitializeComponent();

            // Logger<T> derives its category from this type, so this view's messages can be told
            // apart from its siblings'.
            _Logger = new Logger<InstalledSoftwareItemMaintenanceStatusItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
