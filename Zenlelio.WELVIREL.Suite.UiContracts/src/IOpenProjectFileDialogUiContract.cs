using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (OpenProjectFileDialogViewModel).
    /// </summary>
    public interface IOpenProjectFileDialogUiContract : IOpenProjectFileDialog
    {
        IReadOnlyList<IDialogSoftwareBundleItemUiContract> Items { get; }

        string? SelectedItemId { get; set; }

        bool ShowInfoPanel { get; }

        bool IsValidItem { get; }

        ILocalizationData InfoDescription { get; }
    }
}
