/*
 * Code-behind for a view that ViewExport pairs with IInstalledSoftwareItemUiContract and the
 * INSTALLED_SOFTWARE_ITEM_APPS region. MEF builds it through the importing constructor and
 * supplies the ILoggerFactory. The view then only loads its markup and logs its creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareItemAppsView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledSoftwareItemUiContract), ViewRegions.INSTALLED_SOFTWARE_ITEM_APPS)] [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareItemAppsView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareItemAppsView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareItemAppsView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareItemAppsView(
            [Import] ILoggerFactory loggerFactory)
        {
            // The markup is loaded before the logger exists, so if loading throws, no trace
            // message is written.
            InitializeComponent();

            // Logger<T> takes its category name from this view's type, so trace output can be
            // filtered per view.
            _Logger = new Logger<InstalledSoftwareItemAppsView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
