using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

#if ASYNC_LOGGING
using Zenlelio.WELVIREL.Suite.Common.Extensions;
#endif
namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings;

/// <summary>
/// Interaction logic for LicenseServerSettingsStepItemView.xaml
/// </summary>
[ExcludeFromCodeCoverage]
#pragma warning disable WPF0041 // Set mutable dependency properties using SetCurrentValue
 [ViewExport(typeof(ILicenseServerSettingsStepItemUiContract))]
 public partial class LicenseServerSettingsStepItemView : AutomationUserControl
 {
 /* Private fields ============================================================================================================= */
 /// <summary>
 /// This member is thread-safe.
 /// </summary>
 private readonly ILogger<LicenseServerSettingsStepItemView> _Logger;

 /* Public properties ========================================================================================================== */
 public const double STATE_MAX_WIDTH = 220;
 public static GridLength HeaderIconColWidth => new(16);

 public static GridLength ServerColWidth => new(21, GridUnitType.Star);

 public static GridLength StateColWidth => new(17, GridUnitType.Star);

 public static GridLength ButtonColWidth => new(48);

 /* Constructors =============================================================================================================== */

 /// <summary>
 /// Constructor of <see cref="LicenseServerSettingsStepItemView"/>.
 /// </summary>
 [ImportingConstructor]
 public LicenseServerSettingsStepItemView
 (
 [Import] ILoggerFactory loggerFactory
 )
 {
 InitializeComponent();
 _Logger = new Logger<LicenseServerSettingsStepItemView>(loggerFactory);
 _Logger.LogTrace("View is created");
 }
 }
 #pragma warning restore WPF0041 // Set mutable dependency properties using SetCurrentValue
