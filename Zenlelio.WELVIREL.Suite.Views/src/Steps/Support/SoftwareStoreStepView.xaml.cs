/*
 * Code-behind for the software store support step view exported under its UI contract; it loads
 * its XAML and writes a trace entry when created, using a logger built from the imported factory.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;


using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Support;

[ViewExport(typeof(ISoftwareStoreStepUiContract))]
[ExcludeFromCodeCoverage]
public partial class SoftwareStoreStepView
{
    private readonly ILogger<SoftwareStoreStepView> _Logger;

    [ImportingConstructor]
    public SoftwareStoreStepView( [ Import ] ILoggerFactory loggerFactory )
    {
        InitializeComponent();
        _Logger = new Logger<SoftwareStoreStepView>( loggerFactory );
        _Logger.LogTrace("View is created");
    }
}
