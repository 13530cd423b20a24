/*
 * Code-behind for the configuration dialog view, which logs its creation and shows only the
 * licenses that belong to the section selected in SectionList. The available-licenses filter
 * compares each license's section name with the selected section's name. Each selection change
 * refreshes the CollectionViewSource stored in SectionList.Tag, so the filter runs again for the
 * new section. Ctrl- and Shift-clicks on the section list are swallowed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{

    [ViewExport(typeof(IConfigurationDialogUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class ConfigurationDialogView
    {

        private readonly ILogger<ConfigurationDialogView> _Logger;

        #region Constructors

        [System.ComponentModel.Composition.ImportingConstructor]
        public ConfigurationDialogView([System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();

            _Logger = new Logger<ConfigurationDialogView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// With no section selected every license is rejected, so the list starts empty until a
        /// section is chosen.
        /// </summary>
        private void AvailableLicensesViewSource_OnFilter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            if (SectionList.SelectedItem is null)
            {
                e.Accepted = false;
                return;
            }

            var item = e.Item as IConfigurationLicenseUiContract;

            var selectedSection = SectionList.SelectedItem as IConfigurationSectionUiContract;

            // The match ignores case under the invariant culture, so a license with section name
            // "general" is accepted when the selected section is named "General"; items of another
            // type are rejected.
            e.Accepted = item is not null && selectedSection is not null && item.LicenseSectionName.Equals(selectedSection.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        private void SectionList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The filter is only re-applied if the CollectionViewSource is stored in the list's
            // Tag; otherwise the license list stays filtered for the previous section.
            if (SectionList.Tag is System.Windows.Data.CollectionViewSource source)
            {
                source.View?.Refresh();
            }
        }

        /// <summary>
        /// Only Ctrl alone or Shift alone equals these values; a press with both held together, or
        /// with Alt added, is not suppressed.
        /// </summary>
        private void OnSectionListPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Suppress Ctrl and Shift selection behavior
            if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift)
                e.Handled = true;
        }

        #endregion
    }
}
