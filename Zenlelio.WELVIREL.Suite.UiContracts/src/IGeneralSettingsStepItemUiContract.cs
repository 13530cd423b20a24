using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (GeneralSettingsStepItemViewModel).
    /// </summary>
    public interface IGeneralSettingsStepItemUiContract : ISettingsStepItem
    {
        IReadOnlyList<ILocalizationData> Cultures { get; }

        ILocalizationData SelectedCulture { get; set; }

        bool AutostartIsInSystemTray { get; set; }

        bool AutostartIsWithWindow { get; set; }

        bool AutostartIsNone { get; set; }
    }
}
