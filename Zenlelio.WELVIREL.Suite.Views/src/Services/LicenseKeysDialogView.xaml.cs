/*
 * Code-behind for the license keys dialog view, exported under ILicenseKeysDialogUiContract; the
 * composition container supplies a logger factory, from which the view builds its own typed logger
 * and writes a trace entry when it is created.
 */
using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ExcludeFromCodeCoverage]
    [ViewExport(typeof(ILicenseKeysDialogUiContract))]
    public partial class LicenseKeysDialogView : AutomationUserControl
    {
        private readonly ILogger<LicenseKeysDialogView> _Logger;

        [ImportingConstructor]
        public LicenseKeysDialogView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<LicenseKeysDialogView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
    }
}
