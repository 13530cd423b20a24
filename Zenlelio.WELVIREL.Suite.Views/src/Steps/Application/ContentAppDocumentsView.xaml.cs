/*
 * View exported for the content app documents contract; it only loads its XAML content and adds no
 * behaviour beyond what AutomationUserControl provides.
 */
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    [ViewExport(typeof(IContentAppDocumentsUiContract))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class ContentAppDocumentsView : AutomationUserControl
    {
        public ContentAppDocumentsView()
        {
            InitializeComponent();
        }
    }
}
