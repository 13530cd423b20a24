/*
 * Code-behind for a step view exported under both the IStep and IHeadered contracts; it loads its
 * XAML and writes a trace entry when created, using a logger built from the imported factory.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;


using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps;

[ViewExport( typeof( IStep ), typeof( IHeadered ) )]
[ExcludeFromCodeCoverage]
public partial class SecondaryToggleItemStepView
{
    private readonly ILogger<SecondaryToggleItemStepView> _Logger;

    [ImportingConstructor]
    public SecondaryToggleItemStepView( [ Import ] ILoggerFactory loggerFactory )
    {
        InitializeComponent();
        _Logger = new Logger<SecondaryToggleItemStepView>( loggerFactory );
        _Logger.LogTrace("View is created");
    }
}
