/*
 * Code-behind for the view exported for the available software item contract in its item region.
 * It builds its XAML content and logs creation at trace level.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application;
/// <summary>
/// Logic for available software item view.
/// </summary>
[ViewExport(typeof(IAvailableSoftwareUiContract), ViewRegions.AVAILABLE_SOFTWARE_ITEM)]
[ExcludeFromCodeCoverage]
public partial class AvailableSoftwareItemView: AutomationUserControl
{
    ////////////////////////////////////////////////////////////////
    // private members

    private readonly ILogger<AvailableSoftwareItemView> _Logger;

    ////////////////////////////////////////////////////////////////
    // construction and destruction

    [ImportingConstructor]
    public AvailableSoftwareItemView([Import] ILoggerFactory loggerFactory)
    {
        this.InitializeComponent();

        // The logger comes straight from the imported factory and serves only the creation trace
        // below.
        _Logger = new Logger<AvailableSoftwareItemView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }
}
