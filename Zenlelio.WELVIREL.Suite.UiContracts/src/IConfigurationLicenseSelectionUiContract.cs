namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationLicenseSelectionViewModel).
    /// </summary>
    public interface IConfigurationLicenseSelectionUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        IReadOnlyList<IConfigurationSectionUiContract> AvailableSections { get; }

        IEnumerable<IConfigurationLicenseUiContract> AvailableLicenses { get; }

        /// <summary>
        /// Takes the license strings to select again as a read-only list.
        /// </summary>
        void RestoreLicenseSelection(IReadOnlyList<string> licenses);

        bool HasSelectedLicenses { get; }

        bool HasMissingLicenses { get; }

        /// <summary>
        /// The async reload; Update and the two On…Changed methods are synchronous and take the
        /// same two arguments.
        /// </summary>
        Task RefreshAsync(IConfigurationSolutionUiContract selectedSolution,bool isInExpertMode);

        void Update(IConfigurationSolutionUiContract selectedSolution,bool isInExpertMode);

        void OnSelectedSolutionChanged(IConfigurationSolutionUiContract selectedSolution,bool isInExpertMode);

        void OnExpertModeChanged(IConfigurationSolutionUiContract selectedSolution,bool isInExpertMode);

        IConfigurationSectionUiContract SelectedSection { get; set; }
    }
}
