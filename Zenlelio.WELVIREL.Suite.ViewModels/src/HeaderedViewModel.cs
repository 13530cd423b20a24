/*
 * Base view model for items with a header, icon, tooltip and enabled flag. Header and tooltip are
 * stored raw and passed through LocalizeHeader or LocalizeTooltip on every read, so each get
 * localizes anew. The explicit IUIHeaderItem and IUIItem members return those same localized
 * values.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;

using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ExcludeFromCodeCoverage]
internal abstract class HeaderedViewModel : ValidationViewModel, IHeadered
{
    #region Fields

    private object _Header;
    private Enum _Icon;
    private object _ToolTip;
    private bool _IsEnabled = true;

    #endregion

    #region Constructors

    protected HeaderedViewModel(object header = null, Enum icon = null, string toolTip = null)
    {
        // Only null, a string or a LocalizationKey passes here. A subclass can still store other
        // objects, such as ILocalizationData, through the protected setter.
        if (header != null && header is not LocalizationKey && header is not string)
        {
            throw new InvalidOperationException("As Header only string and LocalizationKey enum values are allowed.");
        }

        _Header = header;
        _Icon = icon;
        _ToolTip = toolTip;
    }

    #endregion

    #region Methods

    protected virtual object LocalizeHeader(object header)
    {
        // A LocalizationKey or ILocalizationData is localized. Anything else, including a plain
        // string or null, is returned as it is.
        return header switch
        {
            LocalizationKey key => key.Localize(),
            ILocalizationData locData => locData.Localize(),
            _ => header,
        };
    }

    protected virtual object LocalizeTooltip(object tooltip)
    {
        return tooltip switch
        {
            LocalizationKey key => key.Localize(),
            ILocalizationData locData => locData.Localize(),
            _ => tooltip,
        };
    }
    #endregion

    #region Properties

    public object Header
    {
        get => LocalizeHeader(_Header);
        protected set => SetProperty(ref _Header, value);
    }

    public Enum Icon
    {
        get => _Icon;
        protected set => SetProperty(ref _Icon, value);
    }

    public object ToolTip
    {
        get => LocalizeTooltip(_ToolTip);
        protected set => SetProperty(ref _ToolTip, value);
    }

    public bool IsEnabled
    {
        get => _IsEnabled;
        set => SetProperty(ref _IsEnabled, value);
    }

    object IUIHeaderItem.Header => Header;

    object IUIItem.ToolTip => ToolTip;

    #endregion
}
