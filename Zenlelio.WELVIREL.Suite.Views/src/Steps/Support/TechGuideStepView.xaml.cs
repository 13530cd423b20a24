using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

#if ASYNC_LOGGING
using Zenlelio.WELVIREL.Suite.Common.Extensions;
#endif
namespace Zenlelio.WELVIREL.Suite.Views.Steps.Support;

/// <summary>
/// Interaction logic for TechGuideStepView.xaml
/// </summary>
[ExcludeFromCodeCoverage]
#pragma warning disable WPF0041 // Set mutable dependency properties using SetCurrentValue
 [ViewExport(typeof(ITechGuideStepUiContract))]
 public partial class TechGuideStepView : AutomationUserControl
 {
 /* Private fields ============================================================================================================= */
 /// <summary>
 /// This member is thread-safe.
 /// </summary>
 private readonly ILogger<TechGuideStepView> _Logger;

 /* Constructors =============================================================================================================== */

 /// <summary>
 /// Constructor of <see cref="TechGuideStepView"/>.
 /// </summary>
 [ImportingConstructor]
 public TechGuideStepView
 (
 [Import] ILoggerFactory loggerFactory
 )
 {
 InitializeComponent();

 _Logger = new Logger<TechGuideStepView>(loggerFactory);
 _Logger.LogTrace("View is created");
 }
 }
 #pragma warning restore WPF0041 // Set mutable dependency properties using SetCurrentValue
