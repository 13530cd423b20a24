/*
 * Keeps the proxy password box in step with the view model without data binding. On load the
 * stored password is copied into the box, edits only set a flag in the box's Tag, and the value is
 * pushed to the view model when the box loses focus. The change handler is attached after the
 * initial fill and detached on unload, so filling the box never counts as an edit.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows;

using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings
{
    [ViewExport(typeof(IProxySettingsStepItemUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class ProxySettingsStepItemView : AutomationUserControl
    {
        private readonly ILogger<ProxySettingsStepItemView> _Logger;

        [global::System.ComponentModel.Composition.ImportingConstructor]
        public ProxySettingsStepItemView([global::System.ComponentModel.Composition.Import]ILoggerFactory loggerFactory)
            : base()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            this.PasswordBox.LostFocus += PasswordBoxOnLostFocus;
            _Logger = new Logger<ProxySettingsStepItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        private void PasswordBoxOnLostFocus(object sender, RoutedEventArgs e)
        {
            // The flag is read and reset together, so a run of edits is written once, and a focus
            // loss with no edit since the last write sends nothing.
            var passwordChanged = this.PasswordBox.Tag is true;
            this.PasswordBox.Tag = null;
            if (passwordChanged)
            {
                this.ViewModel?.SetProxyUserPassword(this.PasswordBox.Password);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.PasswordBox.PasswordChanged -= PasswordBoxOnPasswordChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.ViewModel?.GetProxyUserPassword().Use(pwd =>
            {
                // The stored character data is copied into a new string because
                // PasswordBox.Password takes a string.
                return this.PasswordBox.Password = new string(pwd);
            });
            this.PasswordBox.PasswordChanged += PasswordBoxOnPasswordChanged;
        }

        private void PasswordBoxOnPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.PasswordBox.Tag = true;
        }

        /// <summary>
        /// Null when the data context is unset or of another type; both callers use ?. so the
        /// password is then neither loaded nor saved.
        /// </summary>
        private IProxySettingsStepItemUiContract? ViewModel =>
            this.DataContext as IProxySettingsStepItemUiContract;
    }
}
