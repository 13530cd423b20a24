/*
 * Code-behind for a view registered through ViewExport under IDialogSoftwareItemUiContract at
 * position index 9. Its constructor builds the XAML-defined content, then creates a logger from
 * the imported factory and writes a creation trace entry.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.Views.Services.OpenProjectFileDialog;
/// <summary>Interaction logic for DialogConfigurationsView.xaml</summary>
[ViewExport(typeof(IDialogSoftwareItemUiContract), DialogConfigurationsView.EXPORT_POSITION_INDEX)]
[ExcludeFromCodeCoverage]
public partial class DialogConfigurationsView
{
    #region Constants

    /// <summary>
    /// This is public and const so the class attribute can pass it as the export position index.
    /// Changing it changes where this view is placed among the exports of
    /// IDialogSoftwareItemUiContract.
    /// </summary>
    public const int EXPORT_POSITION_INDEX = 9;

    #endregion

    #region Fields

    private readonly ILogger<DialogConfigurationsView> _Logger;

    #endregion

    #region Constructors

    [ImportingConstructor]
    public DialogConfigurationsView([Import] ILoggerFactory loggerFactory)
    {
        InitializeComponent();

        _Logger = new Logger<DialogConfigurationsView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }

    #endregion
}
