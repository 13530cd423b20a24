/*
 * Models the UI as a tree of named regions. Each region reaches its parent and children, checks
 * its active state and runs its activation logic only through delegates given at construction, so
 * it holds no tree state of its own. Lookups by path or by Id walk the tree through those
 * delegates. Activation then climbs from the found region toward the root, calling each region's
 * own handler. Active state and badge counts are computed on every read: the first asks every
 * ancestor and the second sums all descendants. InvalidateBadges must be called for bindings to
 * refresh.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Helpers;

/// <summary>
/// Hierarchical class for navigation in ui. Every region represents a part of the ui (view or group of views)
/// Every region has access to path of regions where key in the path is name of each ancestor. Path starts with '\' - root if leaded by '\'
/// Each region ask his directly parent about parent active status and current active status. Also every region has information about his name. You can use stable string names of the regions as path parts for navigation.
/// Actual activation logic in delegates that are provide by user.
/// </summary>
internal sealed class Region(string name,
                             Func<Region?> ancestorProvider,
                             Func<IReadOnlyList<Region>> descendantsProvider,
                             Func<bool> isActiveProvider,
                             Func<Task> activateHandlerAsync,
                             Func<int>? localBadgeCountProvider = null)
    : UIViewModel, IRegion
{
    #region fields

    /// <summary>
    /// These are the separator, parent and current markers that FindRegion parses and GetPath
    /// writes. The separator is a single backslash.
    /// </summary>
    private const char _PATH_SEPARATOR = '\\';
    private const string _PREV_PATH_STR = "..";
    private const string _CUR_PATH_STR = ".";

    /// <summary>
    /// Null delegates are rejected when the region is constructed, so later calls need no null
    /// checks. A missing badge provider counts as zero local badges.
    /// </summary>
    private readonly Func<Region?> _AncestorProvider = ancestorProvider ?? throw new ArgumentNullException(nameof(ancestorProvider));
    private readonly Func<IReadOnlyList<Region>> _DescendantsProvider = descendantsProvider ?? throw new ArgumentNullException(nameof(descendantsProvider));
    private readonly Func<bool> _IsActiveProvider = isActiveProvider ?? throw new ArgumentNullException(nameof(isActiveProvider));
    private readonly Func<Task> _ActivateHandlerAsync = activateHandlerAsync ?? throw new ArgumentNullException(nameof(activateHandlerAsync));
    private readonly Func<int> _LocalBadgeCountProvider = localBadgeCountProvider ?? (() => 0);

    #endregion fields

    #region IRegion

    /// <summary>
    /// Resolves the path relative to this region, or from the root if it starts with a separator,
    /// and activates the match together with its ancestors. A bad path surfaces as PathException
    /// from FindRegion.
    /// </summary>
    public async Task ActivateAsync(string pathToRegion)
    {
        if (FindRegion(this, pathToRegion) is { } region)
        {
            await region.ActivateWithAncestorsAsync().ConfigureAwait(false);
        }
    }

    public async Task ActivateAsync(Guid regionId)
    {
        // Checks this region first, then searches depth-first below the root, so regions anywhere
        // below the root can be reached from any region. A miss throws IdException.
        var region = regionId == Id ? this : FindRegion(GetRootRegion(this), regionId);
        _ = region ?? throw new IdException($"Region with {regionId} id can not be found.");
        await region.ActivateWithAncestorsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Activates only this region, and only when its own provider reports it inactive, so calling
    /// it again on an active region does not rerun the handler.
    /// </summary>
    public async Task ActivateAsync()
    {
        if (!_IsActiveProvider())
        {
            await _ActivateHandlerAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Each ancestor's BadgeCount includes this region's count, so the change notification is
    /// raised here and on every ancestor up to the root.
    /// </summary>
    public void InvalidateBadges()
    {
        OnPropertyChanged(nameof(BadgeCount));
        _AncestorProvider()?.InvalidateBadges();
    }

    #endregion IRegion

    #region public methods

    /// <summary>
    /// Builds the path from the bottom up. For root &gt; A &gt; B, the first step gives \B and the
    /// second gives \A\B, and the loop stops at the root. The root's name is never included, and
    /// the root's own path is empty.
    /// </summary>
    public string GetPath()
    {
        var path = string.Empty;

        // не используем рекурсию, чтобы не вызывать каждый раз лишние методы _AncestorProvider
        for (var current = this; current._AncestorProvider() is { } parent; current = parent)
        {
            path = _PATH_SEPARATOR + current.Name + path;
        }
        return path;
    }

    #endregion public methods

    #region private methods

    /// <summary>
    /// Activates this region and then, recursively, each ancestor that itself has a parent. For
    /// root &gt; A &gt; B, starting at B activates B and then A. The root has no ancestor, so it
    /// returns at once and its handler is not called.
    /// </summary>
    private async Task ActivateWithAncestorsAsync()
    {
        if (_AncestorProvider() is { } ancestor)
        {
            await ActivateAsync().ConfigureAwait(false);
            await ancestor.ActivateWithAncestorsAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Walks the path one part at a time from the given region. A leading separator jumps to the
    /// root, '..' moves to the parent and '.' stays put. Any other part picks the first child with
    /// that name, ignoring case. For example, '\A\B' splits into '', 'A' and 'B': the empty first
    /// part selects the root, then A and B are matched as children. A trailing separator gives an
    /// empty last part, which is skipped; an empty middle part throws.
    /// </summary>
    private static Region? FindRegion(Region region, string path)
    {
        if (region is null)
        {
            throw new ArgumentNullException(nameof(region));
        }
        else if (string.IsNullOrWhiteSpace(path))
        {
            // A null, empty or whitespace path resolves to the starting region itself.
            return region;
        }

        // TrimEntries strips spaces around each part, so ' A \ B ' matches A and then B.
        var regionNames = path.Split(_PATH_SEPARATOR, StringSplitOptions.TrimEntries);
        for (var i = 0; i < regionNames.Length; i++)
        {
            var name = regionNames[i];
            if (string.IsNullOrEmpty(name))
            {
                if (i is 0 && regionNames.Length > 1)
                {
                    // начинаем по полному пути абсолютному
                    region = GetRootRegion(region) ?? throw new PathException("Can not find root for path: " + path);
                }
                else if (i < regionNames.Length - 1)
                {
                    throw new PathException($"Empty region name in path allowed only for the first and last part. Wrong format of path: {path}");
                }
            }
            else if (name.Equals(_PREV_PATH_STR, StringComparison.InvariantCulture))
            {
                region = region._AncestorProvider() ?? throw new PathException("Can not find ancestor for path: " + path);
            }
            else if (name.Equals(_CUR_PATH_STR, StringComparison.InvariantCulture))
            {
                continue;
            }
            else
            {
                region = region._DescendantsProvider().FirstOrDefault(dr => name.Equals(dr?.Name, StringComparison.InvariantCultureIgnoreCase)) ?? throw new PathException("Can not find region " + name + " of path: " + path);
            }
        }
        return region;
    }

    /// <summary>
    /// Searches depth-first over the descendants of start, not start itself. Select is lazy, so
    /// FirstOrDefault stops at the first branch that contains the Id.
    /// </summary>
    private static Region? FindRegion(Region? start, Guid id)
    {
        return start is null ? null : start._DescendantsProvider().Select(region => region.Id == id ? region : FindRegion(region, id)).FirstOrDefault(region => region is not null);
    }

    /// <summary>
    /// Follows ancestors until it reaches a region that has none. It returns null only for a null
    /// input.
    /// </summary>
    private static Region? GetRootRegion(Region? region)
    {
        while (region is not null && region._AncestorProvider() is { } ancestor)
        {
            region = ancestor;
        }

        return region;
    }

    /// <summary>
    /// Because of the DEBUG condition, calls to this check exist only in debug builds. It accepts
    /// ASCII letters, digits, '-' and '_'.
    /// </summary>
    [Conditional("DEBUG")]
    [ExcludeFromCodeCoverage]
    private static void CheckNameFormat(string name)
    {
        if (string.IsNullOrWhiteSpace(name) || !name.All(c => c is ((>= 'a' and <= 'z') or (>= 'A' and <= 'Z') or (>= '0' and <= '9') or '-' or '_')))
        {
            throw new NameException("The region name should not be empty and should contain only letters, numbers or following symbols : '_', '-'");
        }
    }

    #endregion private methods

    /// <summary>
    /// A fresh Id is made for each instance, so it identifies a region only within the running
    /// process; paths use Name instead.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// Only null is rejected here.
    /// </summary>
    public string Name { get; } = name ?? throw new NameException("Region name can not be empty");

    public IRegion? Ancestor => _AncestorProvider();

    [ExcludeFromCodeCoverage]
    public IReadOnlyList<IRegion> Descendants => _DescendantsProvider();

    /// <summary>
    /// Recurses through Ancestor, so a region counts as active only when its own provider and every
    /// ancestor's provider report true. The root falls back to true for its missing parent.
    /// </summary>
    public bool IsActive => (Ancestor?.IsActive ?? true) && _IsActiveProvider();

    /// <summary>
    /// The total is recursive: the local count plus each descendant's full BadgeCount, with null
    /// children counted as zero. For example, a local count of 1 with children reporting 2 and 3
    /// gives 6.
    /// </summary>
    public int BadgeCount => _LocalBadgeCountProvider() + _DescendantsProvider().Sum(region => region?.BadgeCount ?? 0);

    /// <summary>
    /// These are thrown by path parsing, name validation and Id lookup, in that order.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PathException(string message) : Exception(message);

    [ExcludeFromCodeCoverage]
    public class NameException(string message) : Exception(message);

    [ExcludeFromCodeCoverage]
    public class IdException(string message) : Exception(message);
}
