/*
 * Code-behind for the view exported under the favorite-step UI contract; it loads its XAML and
 * writes a trace entry when created, using a logger built from the imported factory.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;


using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps;

[ViewExport(typeof(IFavoriteStepUiContract))]
[ExcludeFromCodeCoverage]
public partial class FavoriteStepView
{
    private readonly ILogger<FavoriteStepView> _Logger;

    [ImportingConstructor]
    public FavoriteStepView( [ Import ] ILoggerFactory loggerFactory )
    {
        InitializeComponent();
        _Logger = new Logger<FavoriteStepView>( loggerFactory );
        _Logger.LogTrace("View is created");
    }
}
