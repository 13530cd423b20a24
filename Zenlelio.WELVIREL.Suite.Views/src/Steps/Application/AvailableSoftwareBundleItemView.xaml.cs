/*
 * Code-behind for the view exported for the available software bundle item contract in the
 * available-items region. It only builds its XAML content and traces its creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application;
/// <summary>
/// Logic for available software bundle item view.
/// </summary>
[ViewExport(typeof(IAvailableSoftwareBundleItemUiContract), ViewRegions.AVAILABLE_ITEMS)]
[ExcludeFromCodeCoverage]
public partial class AvailableSoftwareBundleItemView: AutomationUserControl
{
    ////////////////////////////////////////////////////////////////
    // private members

    private readonly ILogger<AvailableSoftwareBundleItemView> _Logger;
    
    ////////////////////////////////////////////////////////////////
    // construction and destruction

    [ImportingConstructor]
    public AvailableSoftwareBundleItemView([Import] ILoggerFactory loggerFactory)
    {
        this.InitializeComponent();

        // The logger is created straight from the imported factory and is used here only for the
        // creation trace.
        _Logger = new Logger<AvailableSoftwareBundleItemView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }
}
