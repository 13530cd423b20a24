/*
 * Installed software app item view exported for ISoftwareAppUiContract. Its constructor loads the
 * XAML content, creates a typed logger from the imported factory and traces that the view was
 * created.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    [ViewExport(typeof(ISoftwareAppUiContract))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareAppItemView
    {
        private readonly ILogger<InstalledSoftwareAppItemView> _Logger;
        
        [ImportingConstructor]
        public InstalledSoftwareAppItemView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();
            _Logger = new Logger<InstalledSoftwareAppItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
    }
}
