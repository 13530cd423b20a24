/*
 * Code-behind for a two-page data-acquisition dialog that shows a privacy notice. On load it fills
 * an empty FlowDocument with localized headings and descriptions, ending in a hyperlink that is
 * opened through the injected default-application launcher. The view intercepts mouse-wheel input
 * anywhere on itself and re-raises it on the FlowDocumentScrollViewer so the notice always
 * scrolls. The previous and next buttons switch pages by checking the matching page button.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ViewExport(typeof(UiContracts.IDataAcquisitionDialogUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class DataAcquisitionDialogView
    {

        /// <summary>
        /// Applied only to the bold "Privacy Notice" heading paragraph; all other blocks keep the
        /// document's own font size.
        /// </summary>
        private const double _FONT_SIZE = 16;

        private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;

        private readonly ILogger<DataAcquisitionDialogView> _Logger;

        #region Constructors

        [System.ComponentModel.Composition.ImportingConstructor]
        public DataAcquisitionDialogView([System.ComponentModel.Composition.Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher, [System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory)
        {
            this._DefaultApplicationLauncher = defaultApplicationLauncher;

            this.InitializeComponent();

            // The notice is built on Loaded rather than here, after InitializeComponent has
            // created the FlowDocument it fills.
            Loaded += this.OnLoaded;

            _Logger = new Logger<DataAcquisitionDialogView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion

        #region EventHandlers

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // A new wheel event is raised with the scroll viewer as its source, so the notice
            // scrolls wherever the pointer is over the view. Marking the original preview event
            // handled stops the normal MouseWheel from reaching the element under the pointer, so
            // the document does not scroll twice.
            FlowDocumentScrollViewer.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = FlowDocumentScrollViewer
            });
            e.Handled = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again when the view is reattached, so blocks are added only
            // while the document is empty; this keeps the notice from being appended twice, and
            // any blocks already declared in XAML suppress it entirely.
            if (!FlowDocument.Blocks.Any())
            {
                // Privacy Notice
                FlowDocument.Blocks.Add(new Paragraph(new Bold(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNoticeLabel)))) { Foreground = UIColorsHelpers.GetAsBrush(EUIColors.Text, 1.0), FontSize = _FONT_SIZE });
                FlowDocument.Blocks.Add(new Paragraph(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNoticeDescription))));

                // The "what data we process" heading is wrapped in a one-item list so it is shown
                // with a bullet, and its description follows as a separate paragraph.
                FlowDocument.Blocks.Add(new System.Windows.Documents.List(new ListItem(new Paragraph(new Bold(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNotice_WhatDataWeProcessLabel)))))));
                FlowDocument.Blocks.Add(new Paragraph(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNotice_WhatDataWeProcessDescription))));

                var paragraph = new Paragraph(new Bold(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNotice_WhyDataProcessingLabel))));
                // A newline run inside the same paragraph puts the description on the line below
                // its bold label without a paragraph gap.
                paragraph.Inlines.Add(new Run(Environment.NewLine));
                paragraph.Inlines.Add(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNotice_WhyDataProcessingDescription)));
                FlowDocument.Blocks.Add(paragraph);

                paragraph = new Paragraph(new Bold(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNotice_DataRetentionDisclosureLabel))));
                paragraph.Inlines.Add(new Run(Environment.NewLine));
                paragraph.Inlines.Add(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNotice_DataRetentionDisclosureDescription)));
                FlowDocument.Blocks.Add(paragraph);

                paragraph = new Paragraph();
                paragraph.Inlines.Add(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNotice_DataRetentionDisclosureFurtherInfoDescription)));
                var link = new Hyperlink(new Run(ResourcesLocalization.Localize(LocalizationKey.DataAcquisitionDialog_PrivacyNoticeLink)))
                {
                    NavigateUri = new("https://www.metrology-vendor.example/data-protection")
                };

                // The hyperlink has no navigation host here, so its target is passed as an
                // absolute URI to the launcher, which opens it in the default browser.
                link.RequestNavigate += (_, args) =>
                {
                    _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(args.Uri.AbsoluteUri, null);
                };

                paragraph.Inlines.Add(link);
                FlowDocument.Blocks.Add(paragraph);
            }
        }

        /// <summary>
        /// Returns to the first page by checking its button, the same state a click on that button
        /// would set.
        /// </summary>
        private void OnPreviousButtonClick(object sender, RoutedEventArgs e)
        {
            Page1Button.IsChecked = true;
        }

        /// <summary>
        /// Moves to the second page by checking its button.
        /// </summary>
        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            Page2Button.IsChecked = true;
        }

        #endregion
    }
}
