/*
 * Code-behind that ViewExport pairs with IInstalledSoftwareItemUiContract and the
 * INSTALLED_SOFTWARE_ITEM_TOOLS region. MEF creates it through the importing constructor and
 * passes in an ILoggerFactory. The constructor only loads the markup and writes a trace message.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareItemToolsView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledSoftwareItemUiContract), ViewRegions.INSTALLED_SOFTWARE_ITEM_TOOLS)] [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareItemToolsView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareItemToolsView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareItemToolsView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareItemToolsView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Must come first so the markup is in place before the view reports itself as created.
            InitializeComponent();

            // Logger<T> names its category after this view's type, and the message is logged at
            // trace level only.
            _Logger = new Logger<InstalledSoftwareItemToolsView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
