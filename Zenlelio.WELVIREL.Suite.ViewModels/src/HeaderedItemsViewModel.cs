/*
 * Base for headered view models whose child items are built lazily. The first read of Items calls
 * InitItems and caches its list until ResetItems clears it and raises a change notice, so the next
 * read builds the list again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ExcludeFromCodeCoverage]
internal abstract class HeaderedItemsViewModel<TItem> : HeaderedViewModel, IHeaderedItems
    where TItem : class, IHeadered
{
    #region Fields

    private bool _IsInitItems = false;
    private IReadOnlyList<TItem> _Items;

    #endregion

    #region Methods

    protected abstract IReadOnlyList<TItem> InitItems();

    protected HeaderedItemsViewModel(object header = null, Enum icon = null, string toolTip = null)
        : base(header, icon, toolTip)
    {

    }

    protected virtual void ResetItems()
    {
        _Items = null;
        _IsInitItems = false;
        OnPropertyChanged(nameof(Items));
    }

    #endregion

    #region Properties

    public IReadOnlyList<TItem> Items
    {
        get
        {
            if (!_IsInitItems)
            {
                // The flag is set before InitItems runs, so a read of Items from inside InitItems,
                // or after InitItems throws, returns the stored list (null at first) instead of
                // calling it again.
                _IsInitItems = true;
                _Items = InitItems();
            }

            return _Items;
        }
    }

    IReadOnlyList<IHeadered> IHeaderedItems.Items => Items;

    #endregion
}
