/*
 * Code-behind for the user control that serves as the view for an installed solution item. It is
 * exported under the installed-solution-item region so that the composition container places it
 * there. Construction builds the XAML content and logs one trace entry.
 */
namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
  using Microsoft.Extensions.Logging;
  using Microsoft.Extensions.Logging.Abstractions;

  using System.ComponentModel.Composition;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;

  using Zenlelio.WELVIREL.Suite.UiContracts;
  using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

  /// <summary>
  /// Interaction logic for InstalledSolutionItemView.xaml
  /// </summary>
  [ExcludeFromCodeCoverage]
  [ViewExport(typeof(IInstalledSolutionUiContract), ViewRegions.INSTALLED_SOLUTION_ITEM)]
  public partial class InstalledSolutionItemView : AutomationUserControl
  {
    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="InstalledSolutionItemView"/> class.
    /// </summary>
    /// <param name="loggerFactory">Logger Factory.</param>
    [ImportingConstructor]
    public InstalledSolutionItemView([Import(typeof(ILoggerFactory))] ILoggerFactory loggerFactory)
    {
      // Runs first so that the markup-defined elements exist before any logging or later use.
      InitializeComponent();
      _Logger = new Logger<InstalledSolutionItemView>(loggerFactory);
      _Logger.LogTrace("View is created");
    }

    #endregion Constructors and Destructor

    private readonly ILogger<InstalledSolutionItemView> _Logger;
  }
}
