/*
 * Code-behind for the solution item view that ViewExport registers under
 * IDialogSolutionItemUiContract. Its constructor initialises the XAML-defined content, then builds
 * a logger from the imported factory and records a trace entry once the view exists.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.Views.Services.OpenProjectFileDialog;
/// <summary>Interaction logic for DialogSolutionItemView.xaml</summary>
[ViewExport(typeof(IDialogSolutionItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class DialogSolutionItemView
{
    #region Fields

    private readonly ILogger<DialogSolutionItemView> _Logger;

    #endregion

    #region Constructors

    [ImportingConstructor]
    public DialogSolutionItemView([Import] ILoggerFactory loggerFactory)
    {
        InitializeComponent();

        // The logger is created after InitializeComponent, so the trace entry is written only once
        // the content is built.
        _Logger = new Logger<DialogSolutionItemView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }

    #endregion
}
