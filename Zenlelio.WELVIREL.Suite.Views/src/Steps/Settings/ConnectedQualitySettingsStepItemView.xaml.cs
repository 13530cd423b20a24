using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

#if ASYNC_LOGGING
using Zenlelio.WELVIREL.Suite.Common.Extensions;
#endif
namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings;

/// <summary>
/// Interaction logic for ConnectedQualitySettingsStepItemView.xaml
/// </summary>
[ExcludeFromCodeCoverage]
#pragma warning disable WPF0041 // Set mutable dependency properties using SetCurrentValue
 [ViewExport(typeof(IConnectedQualitySettingsStepItemUiContract))]
 public partial class ConnectedQualitySettingsStepItemView : AutomationUserControl
 {
 /* Private fields ============================================================================================================= */
 /// <summary>
 /// This member is thread-safe.
 /// </summary>
 private readonly ILogger<ConnectedQualitySettingsStepItemView> _Logger;

 /* Constructors =============================================================================================================== */

 /// <summary>
 /// Constructor of <see cref="ConnectedQualitySettingsStepItemView"/>.
 /// </summary>
 [ImportingConstructor]
 public ConnectedQualitySettingsStepItemView
 (
 [Import] ILoggerFactory loggerFactory
 )
 {
 InitializeComponent();
 _Logger = new Logger<ConnectedQualitySettingsStepItemView>(loggerFactory);
 _Logger.LogTrace("View is created");
 }
 }
 #pragma warning restore WPF0041 // Set mutable dependency properties using SetCurrentValue
