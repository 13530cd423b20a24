/*
 * Content app item view that clears the imported content selection when the XButton2 mouse button
 * is pressed on it. The selection service arrives through the importing constructor and is held
 * for the mouse handler to use.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    [ViewExport(typeof(IContentAppItemUiContract))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class ContentAppView
    {
        private readonly IContentSelectionService _ContentSelectionService;
        
        [ImportingConstructor]
        public ContentAppView([Import] IContentSelectionService contentSelectionService, [Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();
            _ContentSelectionService = contentSelectionService;
            // The handler is attached only after the service field is set, so it never runs with
            // an unassigned field.
            MouseDown += OnMouseDown;

            var logger = loggerFactory.CreateLogger<ContentAppView>();
            logger.LogTrace("View is created");
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.XButton2)
            {
                // Any other button, including the left click, leaves the selection unchanged and
                // the event unhandled.
                _ContentSelectionService.SelectedContent = null;
            }
        }
    }
}
