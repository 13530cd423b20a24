/*
 * MEF builds this view for the open-project-file dialog contract; the constructor loads its markup
 * and then logs, through a logger made from the imported factory, that the view exists.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services.OpenProjectFileDialog;
/// <summary>Interaction logic for OpenProjectFileDialogView.xaml</summary>
[ViewExport(typeof(IOpenProjectFileDialogUiContract))]
[ExcludeFromCodeCoverage]
public partial class OpenProjectFileDialogView
{
    private readonly ILogger<OpenProjectFileDialogView> _Logger;

    [ImportingConstructor]
    public OpenProjectFileDialogView([Import] ILoggerFactory loggerFactory)
    {
        InitializeComponent();

        _Logger = new Logger<OpenProjectFileDialogView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }
}
