/*
 * Content solution item view exported into the CONTENT_SOLUTION_ITEM region. Pressing XButton2 on
 * it sets SelectedContent on the imported selection service to null. Creation is traced through a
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
    [ViewExport(typeof(IContentSolutionUiContract), ViewRegions.CONTENT_SOLUTION_ITEM)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class ContentSolutionView
    {
        private readonly IContentSelectionService _ContentSelectionService;
        private readonly ILogger<ContentSolutionView> _Logger;
        
        [ImportingConstructor]
        public ContentSolutionView([Import] IContentSelectionService contentSelectionService, [Import] ILoggerFactory loggerFactory)
        {
            _ContentSelectionService = contentSelectionService;
            InitializeComponent();
            // The handler is attached after InitializeComponent and after the service field is
            // set, so the field is assigned before any MouseDown can arrive.
            MouseDown += OnMouseDown;
            _Logger = new Logger<ContentSolutionView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Other buttons leave the selection as it is and the event unhandled.
            if (e.ChangedButton == MouseButton.XButton2)
            {
                _ContentSelectionService.SelectedContent = null;
            }
        }
    }
}
