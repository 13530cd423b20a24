/*
 * Item view exported for the available-solution contract into the AVAILABLE_SOLUTION_ITEM region.
 * Its constructor only builds the XAML content and traces its creation through a logger made from
 * the imported factory.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for AvailableSolutionItemView.xaml
    /// </summary>
    [ViewExport(typeof(IAvailableSolutionUiContract), ViewRegions.AVAILABLE_SOLUTION_ITEM)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class AvailableSolutionItemView 
    {
        private readonly ILogger<AvailableSolutionItemView> _Logger;
       
        [ImportingConstructor]
        public AvailableSolutionItemView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();
            // The logger is kept in a field, but in this class it is used only for the creation
            // trace.
            _Logger = new Logger<AvailableSolutionItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
    }
}
