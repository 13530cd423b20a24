/*
 * Content configuration item view that, like the content app view, resets SelectedContent on the
 * imported selection service to null when XButton2 is pressed on it. Creation is traced through a
 * logger built from the imported factory.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    [ViewExport(typeof(IContentConfigurationItemUiContract))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class ContentConfigurationView
    {
        private readonly IContentSelectionService _ContentSelectionService;
        private readonly ILogger<ContentConfigurationView> _Logger;

        [ImportingConstructor]
        public ContentConfigurationView([Import] IContentSelectionService contentSelectionService, [Import] ILoggerFactory loggerFactory)
        {
            // The service is stored before MouseDown is hooked, so the handler always finds the
            // field assigned.
            _ContentSelectionService = contentSelectionService;
            InitializeComponent();
            MouseDown += OnMouseDown;
            _Logger = new Logger<ContentConfigurationView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only XButton2 clears the selection; every other button passes through with e.Handled
            // untouched.
            if (e.ChangedButton == MouseButton.XButton2)
            {
                _ContentSelectionService.SelectedContent = null;
            }
        }
    }
}
