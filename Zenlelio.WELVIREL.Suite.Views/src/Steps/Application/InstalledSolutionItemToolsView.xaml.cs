/*
 * Code-behind that ViewExport pairs with IInstalledSolutionUiContract and the
 * INSTALLED_SOLUTION_ITEM_TOOLS region. This distinguishes it from the software item tools view,
 * which uses the item contract. MEF constructs it with an ILoggerFactory, and the view loads its
 * markup and logs its creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSolutionItemToolsView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledSolutionUiContract), ViewRegions.INSTALLED_SOLUTION_ITEM_TOOLS)][ExcludeFromCodeCoverage]
    public partial class InstalledSolutionItemToolsView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSolutionItemToolsView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSolutionItemToolsView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSolutionItemToolsView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Loads the markup first, so the trace below is written only for a view that finished
            // loading.
            InitializeComponent();

            // Logger<T> takes its category from this view's type and logs the creation message at
            // trace level.
            _Logger = new Logger<InstalledSolutionItemToolsView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
