/*
 * Code-behind for the license usage options dialog view, exported under
 * ILicenseUsageOptionsDialogUiContract; the constructor only loads the XAML content and the class
 * adds no further behaviour.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ExcludeFromCodeCoverage]
    [ViewExport(typeof(ILicenseUsageOptionsDialogUiContract))]
    public partial class LicenseUsageOptionsDialogView : AutomationUserControl
    {
        public LicenseUsageOptionsDialogView()
        {
            InitializeComponent();
        }
    }
}
