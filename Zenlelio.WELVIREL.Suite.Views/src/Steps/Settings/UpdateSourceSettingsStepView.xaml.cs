/*
 * Defers setup of the update source settings item until the view loads: each Loaded event calls
 * the view model's LazyInitialization, and the call is skipped when the data context isn't the
 * update source contract.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings
{
    [ViewExport(typeof(IUpdateSourceSettingsStepItemUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class UpdateSourceSettingsStepItemView : AutomationUserControl
    {
        private readonly ILogger<UpdateSourceSettingsStepItemView> _Logger;

        [global::System.ComponentModel.Composition.ImportingConstructor]
        public UpdateSourceSettingsStepItemView([global::System.ComponentModel.Composition.Import]ILoggerFactory loggerFactory)
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
            _Logger = new Logger<UpdateSourceSettingsStepItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel is null)
            {
                return;
            }
            // Loaded fires again if the view is removed and reattached, so this can run more than
            // once for the same view model.
            this.ViewModel.LazyInitialization();
        }

        /// <summary>
        /// Read from DataContext on each access, so a context replaced after construction is the
        /// one used.
        /// </summary>
        private IUpdateSourceSettingsStepItemUiContract? ViewModel => 
            this.DataContext as IUpdateSourceSettingsStepItemUiContract;
    }
}
