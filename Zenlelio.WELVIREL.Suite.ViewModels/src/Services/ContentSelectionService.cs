/*
 * Keeps one piece of shared selection state, the currently selected solution content, and exports
 * it through MEF as IContentSelectionService. Assigning SelectedContent goes through SetProperty
 * on the notifying base class, which lets bound observers learn of the new selection.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    [ExcludeFromCodeCoverage(Justification = "As long as this service only provides a property it is not worth being tested")]
    [System.ComponentModel.Composition.Export(typeof(IContentSelectionService))]
    class ContentSelectionService : NotifyPropertyChanged, IContentSelectionService
    {
        private ISolutionUiContract _SelectedContent;

        public ISolutionUiContract SelectedContent
        {
            get => _SelectedContent;
            set => SetProperty(ref _SelectedContent, value);
        }
    }
}
