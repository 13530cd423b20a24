/*
 * Code-behind for the about-shortcut dialog view, exported through ViewExport under
 * IAboutShortcutDialogUiContract; its constructor only loads the XAML-defined content and the
 * class adds no behaviour.
 */
using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;


namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ExcludeFromCodeCoverage]
    [ViewExport(typeof(IAboutShortcutDialogUiContract))]
    public partial class AboutShortcutDialogView : AutomationUserControl
    {
        public AboutShortcutDialogView()
        {
            InitializeComponent();
        }
    }
}
