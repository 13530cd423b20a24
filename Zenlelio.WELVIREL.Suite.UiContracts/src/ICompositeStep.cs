using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A step made of nested steps.
    /// </summary>
    public interface ICompositeStep : IStep, IHeaderedItems
    {
        new IReadOnlyObservableCollection<IStep> Items { get; }

        IStep SelectedItem { get; set; }

        IReadOnlyList<IStep> GetsNestedSteps();
    }
}
