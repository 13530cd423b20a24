/*
 * Displays an RTF document in a rich text box and reloads it whenever the bound view model reports
 * a new file path. The constructor subscribes to DataContext changes. Each change moves the
 * PropertyChanged handler from the old view model to the new one and forces a first load. A load
 * reads the file through the injected file service, replaces the whole box content and collapses
 * the selection to its start.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.FrameworkAgreement
{
    /// <summary>
    /// View for showing the framework agreement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [ViewExport(typeof(IFrameworkAgreementUiContract))]
    public partial class FrameworkAgreementView : AutomationUserControl
    {
        #region Fields

        private readonly IFileServiceContract _FileService;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public FrameworkAgreementView([Import] IFileServiceContract fileService)
        {
            _FileService = fileService;
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region Methods

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyPropertyChanged oldViewModel)
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            if (e.NewValue is INotifyPropertyChanged newViewModel)
            {
                newViewModel.PropertyChanged += OnViewModelPropertyChanged;
                // Raises a synthetic path change so a newly assigned view model's file is shown at
                // once, not only after its path next changes.
                OnViewModelPropertyChanged(this, new PropertyChangedEventArgs(nameof(IFrameworkAgreementUiContract.FrameworkAgreementFilePath)));
            }
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IFrameworkAgreementUiContract.FrameworkAgreementFilePath))
            {
                // DataContext must implement IFrameworkAgreementUiContract here, otherwise this
                // cast throws.
                string? path = ((IFrameworkAgreementUiContract)DataContext).FrameworkAgreementFilePath;
                // When the file does not exist, the previously loaded content stays in the box.
                if (_FileService.Exists(path))
                {
                    using (var stream = _FileService.OpenRead(path))
                    {
                        // Selecting everything first makes the following load replace the whole
                        // document instead of inserting at the caret.
                        FrameworkAgreementTextBox.SelectAll();
                        FrameworkAgreementTextBox.Selection.Load(stream, DataFormats.Rtf);
                        // Collapses the selection to its start so the loaded text is not left
                        // highlighted.
                        FrameworkAgreementTextBox.Selection.Select(FrameworkAgreementTextBox.Selection.Start, FrameworkAgreementTextBox.Selection.Start);
                    }
                }
            }
        }

        #endregion
    }
}
