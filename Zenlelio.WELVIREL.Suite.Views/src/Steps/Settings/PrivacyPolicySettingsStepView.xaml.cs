/*
 * Builds the privacy and telemetry text of a settings step item in code each time the view loads.
 * It fills the XAML flow document with localized paragraphs, a bulleted heading and a hyperlink
 * whose command comes from the data context at that moment. The view also redirects mouse wheel
 * input to its flow document scroll viewer.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings
{
    [ViewExport(typeof(IPrivacyPolicySettingsStepItemUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class PrivacyPolicySettingsStepItemView : AutomationUserControl
    {
        private readonly ILogger<PrivacyPolicySettingsStepItemView> _Logger;

        [global::System.ComponentModel.Composition.ImportingConstructor]
        public PrivacyPolicySettingsStepItemView([global::System.ComponentModel.Composition.Import]ILoggerFactory loggerFactory)
        {
            InitializeComponent();
            // Populating on Loaded rather than in the constructor gives the DataContext time to be
            // set, which the hyperlink command needs; Loaded can fire more than once, so the
            // document is rebuilt after its blocks are cleared.
            this.Loaded += PrivacyPolicyStep_Loaded;

            _Logger = new Logger<PrivacyPolicySettingsStepItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
            
        }

        private void PrivacyPolicyStep_Loaded(object sender, RoutedEventArgs e)
        {
            PopulateFlowDocument();
        }

        private void PopulateFlowDocument()
        {
            // Clear existing blocks if any
            TelemetryFlowDocument.Blocks.Clear();

            // Heading and body share one paragraph: the bold heading, a newline run, then the
            // text, so they render as two lines with no paragraph spacing between them.
            var paragraph1 = new Paragraph(new Bold(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4207_RECORDING_USAGE_FLOW_DOC))));
            paragraph1.Inlines.Add(new Run(System.Environment.NewLine));
            paragraph1.Inlines.Add(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4208_RECORDING_USAGE_FLOW_DOC)));
            TelemetryFlowDocument.Blocks.Add(paragraph1);

            TelemetryFlowDocument.Blocks.Add(new Paragraph(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4209_TELEMETRY_FLOW_DOC))));


            TelemetryFlowDocument.Blocks.Add(new Paragraph(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4610_TELEMETRY_FLOW_DOC))));


            // A one-item list gives the bold 12-point heading a bullet marker; the text under it
            // is added as a separate paragraph, not inside the list item.
            TelemetryFlowDocument.Blocks.Add(new List(new ListItem(new Paragraph(new Bold(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4611_TELEMETRY_FLOW_DOC)) { FontSize = 12 })))));
            TelemetryFlowDocument.Blocks.Add(new Paragraph(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4613_TELEMETRY_FLOW_DOC))));

            // paragraph1 is reassigned for the privacy section with the same heading, newline,
            // body layout; the paragraph already added stays in the document.
            paragraph1 = new Paragraph(new Bold(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4614_PRIVACY_FLOW_DOC))));
            paragraph1.Inlines.Add(new Run(System.Environment.NewLine));
            paragraph1.Inlines.Add(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4615_PRIVACY_FLOW_DOC)));
            TelemetryFlowDocument.Blocks.Add(paragraph1);

            var paragraph2 = new Paragraph();
            paragraph2.Inlines.Add(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4616_PRIVACY_FLOW_DOC)));
            var hyperlink = new Hyperlink(new Run(ResourcesLocalization.Localize(LocalizationKey.MS_4617_PRIVACY_FLOW_DOC)));
            // Set hyperlink target based on data context
            if (DataContext is IPrivacyPolicySettingsStepItemUiContract viewModel)
            {
                // When the data context is not the contract at load time, the hyperlink is left
                // without a command.
                hyperlink.Command = viewModel.OpenDataProtectionPageInBrowserCommand;
            }
            paragraph2.Inlines.Add(hyperlink);
            TelemetryFlowDocument.Blocks.Add(paragraph2);
        }

        /// <summary>
        /// Marking the preview event handled stops the wheel from reaching inner elements, and the
        /// re-raised MouseWheel event then bubbles up from the scroll viewer, so the wheel scrolls
        /// the document wherever the pointer is over this view.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = FlowDocumentScrollViewer
            };
            FlowDocumentScrollViewer.RaiseEvent(eventArg);
            e.Handled = true;
        }
    }
}
