using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationItemViewModel).
    /// </summary>
    public interface IInstalledConfigurationItemUiContract : IConfigurationItemUiContract
    {
        bool IsFavorite { get; set; }

        ILocalizationData? MenuDescription { get; }

        ICommand OpenSolutionCommand { get; }

        bool IsRefreshingData { get; }

        IEnumerable<IUIMenuGenericItem> Menu { get; }
    }
}
