/*
 * Menu item whose header and tooltip come from ILocalizationData objects, hiding the base Header
 * and ToolTip with localized and formatted text. Setting either source raises a change notice for
 * the matching property. A Culture change in the settings service raises one for Header only, so
 * bindings re-read the header.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;

using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

internal class LocalizableMenuItemViewModel : UIMenuItemViewModel
{
    [ExcludeFromCodeCoverage]
    public LocalizableMenuItemViewModel(ISettingsServiceContract settingsService)
    {
        settingsService.PropertyChanged += OnSettingsChanged;
    }

    private ILocalizationData? _LocalizableHeader;
    public ILocalizationData? LocalizableHeader
    {
        get => _LocalizableHeader;
        set
        {
            if (SetProperty(ref _LocalizableHeader, value))
            {
                OnPropertyChanged("Header");
            }
        }
    }

    private ILocalizationData? _LocalizableToolTip;
    public ILocalizationData? LocalizableToolTip
    {
        get => _LocalizableToolTip;
        set
        {
            if (SetProperty(ref _LocalizableToolTip, value))
            {
                OnPropertyChanged("ToolTip");
            }
        }
    }

    /// <summary>
    /// The source is cast to IUILocalizationData. An unset header yields an empty string, while an
    /// unset tooltip below yields null.
    /// </summary>
    public new object Header => ((IUILocalizationData)LocalizableHeader)?.GetLocalizedAndFormatted() ?? string.Empty;

    public new object? ToolTip
    {
        get
        {
            return ((IUILocalizationData)LocalizableToolTip)?.GetLocalizedAndFormatted();
        }
    }

    [ExcludeFromCodeCoverage]
    private void OnSettingsChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (Equals(e.PropertyName, "Culture"))
        {
            OnPropertyChanged("Header");
        }
    }
}
