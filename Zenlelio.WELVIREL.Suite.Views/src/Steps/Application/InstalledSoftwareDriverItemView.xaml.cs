using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareDriverItemView"/>.xaml
    /// </summary>
    // Priority is empty/null because we would like to set it in the parent.
    [ViewExport(typeof(IDriverItemUiContract), null)] [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareDriverItemView : AutomationUserControl
    {
        #region Fields

        /// <summary>
        /// Typed logger, so trace entries from this driver item view carry its own category name.
        /// </summary>
        private readonly ILogger<InstalledSoftwareDriverItemView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareDriverItemView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareDriverItemView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Builds the XAML tree first, so the control is complete before the creation is
            // logged.
            InitializeComponent();

            _Logger = new Logger<InstalledSoftwareDriverItemView>(loggerFactory);
            // Written only after the control is built, so this trace entry shows that composition
            // produced a working instance.
            _Logger.LogTrace("View is created");
        }

        #endregion
    }
}
