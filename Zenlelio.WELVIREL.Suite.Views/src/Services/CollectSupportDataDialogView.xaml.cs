/*
 * Code-behind for a dialog user control that the composition container registers as the view for
 * the support-data collection contract. Construction builds the XAML-defined content and writes
 * one trace entry.
 */
namespace Zenlelio.WELVIREL.Suite.Views.Services
{
  using Microsoft.Extensions.Logging;
  using Microsoft.Extensions.Logging.Abstractions;

  using System.ComponentModel.Composition;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;

  using Zenlelio.WELVIREL.Suite.UiContracts;
  using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

  /// <summary>
  /// Interaction logic for CollectSupportDataDialogView.xaml
  /// </summary>
  [ExcludeFromCodeCoverage]
  [ViewExport(typeof(ICollectSupportDataDialogUiContract))]
  public partial class CollectSupportDataDialogView : AutomationUserControl
  {
    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="CollectSupportDataDialogView"/> class.
    /// </summary>
    /// <param name="loggerFactory">Logger Factory.</param>
    [ImportingConstructor]
    public CollectSupportDataDialogView([Import(typeof(ILoggerFactory))] ILoggerFactory loggerFactory)
    {
      // Must run first, because it creates the control tree from the markup.
      InitializeComponent();
      _Logger = new Logger<CollectSupportDataDialogView>(loggerFactory);
      _Logger.LogTrace("View is created");
    }

    #endregion Constructors and Destructor

    private readonly ILogger<CollectSupportDataDialogView> _Logger;
  }
}
