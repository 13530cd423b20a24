/*
 * View exported for the content app required-license contract; its constructor only loads the XAML
 * content, so all behaviour comes from the markup and AutomationUserControl.
 */
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    [ViewExport(typeof(IContentAppRequiredLicenseUiContract))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class ContentAppRequiredLicenseView : AutomationUserControl
    {
        public ContentAppRequiredLicenseView()
        {
            InitializeComponent();
        }
    }
}
