/*
 * Code-behind for the view that the ViewExport attribute registers under
 * IDialogConfigurationItemUiContract. Its constructor builds the XAML-defined content first, then
 * creates a logger from the imported factory and writes a trace entry announcing the view's
 * creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.Views.Services.OpenProjectFileDialog;
/// <summary>Interaction logic for DialogConfigurationItemView.xaml</summary>
[ViewExport(typeof(IDialogConfigurationItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class DialogConfigurationItemView
{
    #region Fields

    private readonly ILogger<DialogConfigurationItemView> _Logger;

    #endregion

    #region Constructors

    [ImportingConstructor]
    public DialogConfigurationItemView([Import] ILoggerFactory loggerFactory)
    {
        InitializeComponent();

        // The logger is built from the factory rather than imported directly, and it is set only
        // after InitializeComponent has run.
        _Logger = new Logger<DialogConfigurationItemView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }

    #endregion
}
