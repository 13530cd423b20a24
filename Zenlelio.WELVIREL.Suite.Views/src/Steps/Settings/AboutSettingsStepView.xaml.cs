using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

#if ASYNC_LOGGING
using Zenlelio.WELVIREL.Suite.Common.Extensions;
#endif
namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings;

/// <summary>
/// Interaction logic for AboutSettingsStepView.xaml
/// </summary>
[ExcludeFromCodeCoverage]
#pragma warning disable WPF0041 // Set mutable dependency properties using SetCurrentValue
 [ViewExport(typeof(IAboutSettingsStepUiContract))]
 public partial class AboutSettingsStepView : AutomationUserControl
 {
 /* Private fields ============================================================================================================= */
 private readonly IFileServiceContract _FileService;

 /// <summary>
 /// This member is thread-safe.
 /// </summary>
 private readonly ILogger<AboutSettingsStepView> _Logger;

 /* Constructors =============================================================================================================== */

 /// <summary>
 /// Constructor of <see cref="AboutSettingsStepView"/>.
 /// </summary>
 [ImportingConstructor]
 public AboutSettingsStepView
 (
 [Import]
 IFileServiceContract fileService,
 [Import] ILoggerFactory loggerFactory
 )
 {
 _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));

 InitializeComponent();

 DataContextChanged += OnDataContextChanged;

 _Logger = new Logger<AboutSettingsStepView>(loggerFactory);
 _Logger.LogTrace("View is created");
 }
 #pragma warning restore WPF0041 // Set mutable dependency properties using SetCurrentValue

 /// <summary>
 /// Event handler for changed <see cref="DataContext"/> property.
 /// </summary>
 /// <param name="sender">Instance of notification source.</param>
 /// <param name="e">Provides information about changed dependency property value callback.</param>
 private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
 {
 if (e.OldValue is INotifyPropertyChanged oldValue)
 {
 oldValue.PropertyChanged -= OnViewModelPropertyChanged;
 }

 if (e.NewValue is INotifyPropertyChanged newValue)
 {
 newValue.PropertyChanged += OnViewModelPropertyChanged;
 OnViewModelPropertyChanged(this, new PropertyChangedEventArgs(nameof(IAboutSettingsStepUiContract.FrameworkAgreementFilePath)));
 }
 }

 /// <summary>
 /// Invoked whenever a notification about a modified value of a single property is recognized.
 /// </summary>
 /// <param name="sender">Instance of notification source.</param>
 /// <param name="e">Provides information about notification.</param>
 private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
 {
 if (e.PropertyName == nameof(IAboutSettingsStepUiContract.FrameworkAgreementFilePath))
 {
 string? frameworkAgreementFilePath = ((IAboutSettingsStepUiContract) DataContext).FrameworkAgreementFilePath;
 if (_FileService.Exists(frameworkAgreementFilePath))
 {
 using FileStream fileStream = _FileService.OpenRead(frameworkAgreementFilePath!);
 FrameworkAgreementTextBox.SelectAll();
 FrameworkAgreementTextBox.Selection.Load(fileStream, DataFormats.Rtf);

 FrameworkAgreementTextBox.Selection.Select(FrameworkAgreementTextBox.Selection.Start, FrameworkAgreementTextBox.Selection.Start); // Deselect
 }
 }
 }
 }
