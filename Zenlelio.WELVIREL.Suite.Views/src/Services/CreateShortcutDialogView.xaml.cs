/*
 * Code-behind for the create-shortcut dialog view, exported under ICreateShortcutDialogUiContract;
 * once the view has loaded, it puts keyboard focus on the name box and selects its text.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ExcludeFromCodeCoverage]
    [ViewExport(typeof(ICreateShortcutDialogUiContract))]
    public partial class CreateShortcutDialogView : AutomationUserControl
    {
        [ImportingConstructor]
        public CreateShortcutDialogView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        /// <summary>
        /// Runs on Loaded rather than in the constructor so the box is in the visual tree and can
        /// take focus; selecting all lets typing replace the current text.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(ShortcutNameText);
            ShortcutNameText.SelectAll();
        }
    }
}
