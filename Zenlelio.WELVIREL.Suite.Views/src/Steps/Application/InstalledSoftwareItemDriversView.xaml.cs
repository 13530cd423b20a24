/*
 * Code-behind exported by ViewExport for IInstalledSoftwareItemUiContract under the
 * INSTALLED_SOFTWARE_ITEM_DRIVERS region. MEF calls the importing constructor with an
 * ILoggerFactory. The constructor loads the markup and records the view's creation at trace level.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareItemDriversView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledSoftwareItemUiContract), ViewRegions.INSTALLED_SOFTWARE_ITEM_DRIVERS)] [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareItemDriversView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareItemDriversView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareItemDriversView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareItemDriversView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Builds the element tree from the paired markup. It runs before the logger is
            // created, so a markup failure is not logged.
            InitializeComponent();

            // The logger is created from the imported factory, with its category set by this
            // view's type.
            _Logger = new Logger<InstalledSoftwareItemDriversView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
