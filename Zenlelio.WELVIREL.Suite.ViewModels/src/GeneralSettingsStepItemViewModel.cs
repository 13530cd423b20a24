/*
 * View model for the general settings step that exposes the UI language choice and the autostart
 * mode, reading and writing both through the settings service. The constructor builds a map from
 * each available culture to localization data and subscribes to the service's change events. The
 * handler rebuilds that map when the available cultures change and re-raises notifications for the
 * bound properties that depend on each setting. The culture list is built lazily from the map, and
 * the three autostart booleans behave as a radio group over one enum value.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;

[Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel.ViewModelExport(typeof(IGeneralSettingsStepItemUiContract))]
internal class GeneralSettingsStepItemViewModel : SettingsStepItemViewModel<IGeneralSettingsStepItemUiContract>, IGeneralSettingsStepItemUiContract
{
    private readonly Common.Services.ISettingsServiceContract   _SettingsService;

    private IReadOnlyDictionary<SuiteCulture, ResourcesLocalizationData>            _CulturesDictionary;
    /// <summary>
    /// Cached values of the culture map; null means it must be rebuilt on the next read of
    /// Cultures.
    /// </summary>
    private IReadOnlyList<ILocalizationData>                                        _Cultures;

    private readonly ILogger<GeneralSettingsStepItemViewModel>                      _Logger;

    [ImportingConstructor]
    public GeneralSettingsStepItemViewModel([Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ISettingsServiceContract settingsService, [Import] ILoggerFactory loggerFactory) :
        base(simpleComponentModelService, LocalizationKey.GeneralSettingsStepItem_Title, "General", 0)
    {
        this._IsMainAreaVerticallyScrollable = true;
        this._SettingsService = settingsService;

        // Must run before anything reads the map, because Cultures and SelectedCulture dereference
        // it without a null check.
        this.UpdateCulturesDictionary();

        this._SettingsService.PropertyChanged += this.OnSettingsServicePropertyChanged;

        this._Logger = new Logger<GeneralSettingsStepItemViewModel>(loggerFactory);
        this._Logger.LogTrace("ViewModel is created");
    }

    /// <summary>
    /// Looks for the enum member named GeneralSettingsStepItem_Language_ followed by the culture
    /// text, ignoring case. For culture text X it matches GeneralSettingsStepItem_Language_X; if no
    /// member matches, FirstOrDefault yields null, the pattern fails and an ArgumentException is
    /// thrown.
    /// </summary>
    internal static LocalizationKey GetCultureLocalizationKey(string culture)
    {
        return
            Enum.GetValues(typeof(LocalizationKey))
                .OfType<Enum>()
                .FirstOrDefault(key => string.Equals(key.ToString(), $"{nameof(LocalizationKey.GeneralSettingsStepItem_Language_)}{culture}", StringComparison.InvariantCultureIgnoreCase)) is not LocalizationKey result ?
                throw new ArgumentException($"Unsupported culture {culture}", nameof(culture)) :
                result;
    }

    private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (string.Equals(e.PropertyName, nameof(Common.Services.ISettingsServiceContract.AvailableCultures), StringComparison.InvariantCulture))
        {
            // SelectedCulture is re-raised as well because the rebuild creates new data objects,
            // so the previous selection is no longer in the new list.
            this.UpdateCulturesDictionary();

            this.OnPropertyChanged(nameof(this.Cultures));
            this.OnPropertyChanged(nameof(this.SelectedCulture));
        }
        else if (string.Equals(e.PropertyName, nameof(Common.Services.ISettingsServiceContract.Culture), StringComparison.InvariantCulture))
        {
            this.OnPropertyChanged(nameof(this.SelectedCulture));
            // Header is re-raised with the selection so that it is reread after the language
            // changes.
            this.OnPropertyChanged(nameof(this.Header));
        }
        else if (string.Equals(e.PropertyName, nameof(Common.Services.ISettingsServiceContract.AutostartType), StringComparison.InvariantCulture))
        {
            // All three are raised because one change of type turns one flag off and another on.
            this.OnPropertyChanged(nameof(this.AutostartIsInSystemTray));
            this.OnPropertyChanged(nameof(this.AutostartIsWithWindow));
            this.OnPropertyChanged(nameof(this.AutostartIsNone));
        }
    }

    private void UpdateCulturesDictionary()
    {
        // Throws if any available culture has no matching key, and ToDictionary throws if the same
        // culture appears twice.
        this._CulturesDictionary =
            new ReadOnlyDictionary<SuiteCulture, ResourcesLocalizationData>(
                this._SettingsService.AvailableCultures
                    .OrderBy(culture => culture.ToString())
                    .ToDictionary(culture => culture, culture => new ResourcesLocalizationData(GetCultureLocalizationKey(culture.ToString()))));

        this._Cultures =
            null;
    }

    public IReadOnlyList<ILocalizationData> Cultures
    {
        get
        {
            return
                this._Cultures ??=
                    [..this._CulturesDictionary.Values];
        }
    }

    public ILocalizationData SelectedCulture
    {
        get
        {
            // Yields null when the current culture is missing from the map.
            return
                this._CulturesDictionary.GetValueOrDefault(this._SettingsService.Culture);
        }

        set
        {
            ArgumentNullException.ThrowIfNull(value);

            // Matches by reference, so the value must be an item taken from Cultures; any other
            // object makes First throw InvalidOperationException.
            this._SettingsService.Culture = this._CulturesDictionary.First(pair => pair.Value == value).Key;
        }
    }

    public bool AutostartIsInSystemTray
    {
        get
        {
            return this._SettingsService.AutostartType == AutostartType.SystemTray;
        }

        set
        {
            // A false value is ignored, so unchecking one option writes nothing; only the newly
            // checked option sets the type.
            if (value)
            {
                this._SettingsService.AutostartType = AutostartType.SystemTray;
            }
        }
    }

    public bool AutostartIsWithWindow
    {
        get
        {
            return this._SettingsService.AutostartType == AutostartType.Window;
        }

        set
        {
            if (value)
            {
                this._SettingsService.AutostartType = AutostartType.Window;
            }
        }
    }

    public bool AutostartIsNone
    {
        get
        {
            return this._SettingsService.AutostartType == AutostartType.None;
        }

        set
        {
            if (value)
            {
                this._SettingsService.AutostartType = AutostartType.None;
            }
        }
    }
}
