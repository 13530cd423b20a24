/*
 * Code-behind exported for IInstalledSoftwareItemUiContract under the INSTALLED_SOFTWARE_ITEM
 * region, the same contract used by the apps, configurations, drivers, maintenance and tools
 * views. MEF builds it through the importing constructor. The constructor loads its markup and
 * logs its creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareItemView"/>.xaml.
    /// </summary>
    [ViewExport(typeof(IInstalledSoftwareItemUiContract), ViewRegions.INSTALLED_SOFTWARE_ITEM)] [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareItemView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareItemView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareItemView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareItemView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Markup loading comes first, so a failure here throws before any logging happens.
            InitializeComponent();

            // The logger's category is this view's type, so the creation message can be traced to
            // it.
            _Logger = new Logger<InstalledSoftwareItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
