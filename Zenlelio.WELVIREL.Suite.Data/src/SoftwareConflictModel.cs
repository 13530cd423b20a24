/*
 * Wraps a DependenciesDataConflict record and exposes the software entries of the parent's root
 * list that match its name and version ranges. The matching list is computed lazily and cached in
 * _SoftwareList. The cache is cleared, with a change notification, whenever the root list's
 * collection changes or the data's name or version range chain changes. Version ranges are rebuilt
 * from the data's range strings before the cache is cleared, so the next read filters with current
 * ranges.
 */
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Linq.Expressions;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

#nullable disable

/// <summary>
/// <see cref="ISoftwareConflict"/> of <see cref="DependenciesDataConflict"/>
/// </summary>
internal sealed class SoftwareConflictModel
: BaseModel<DependenciesDataConflict>, ISoftwareConflict
{
	#region Fields

	private readonly ISoftwareExt _ParentSoftware;
	private readonly ILoggerFactory _LoggerFactory;
	private readonly ILogger<SoftwareConflictModel> _Logger;
	private readonly IUIWeakEnumerableEventListenerExt _SoftwareListListener;

	#region Data members

	/// <summary>
	/// Cache for GetSoftwareList; null marks it stale, and the next SoftwareList read refills it.
	/// </summary>
	private IReadOnlyList<ISoftware> _SoftwareList = [];

	#endregion

	#endregion

	#region Constructor

	/// <summary>
	/// Creates new instance of <see cref="SoftwareConflictModel"/>.
	/// </summary>
	/// <param name="parentSoftware">The <see cref="ISoftware"/> where this <see cref="SoftwareConflictModel"/> belongs to. Cannot be null.</param>
	/// <param name="weakEventListenerService"><see cref="IUIWeakEventListenerServiceExt"/>. Cannot be null.</param>
	/// <param name="loggerFactory"><see cref="ILoggerFactory"/>. Cannot be null.</param>
	public SoftwareConflictModel(ISoftwareExt parentSoftware, IUIWeakEventListenerServiceExt weakEventListenerService,
							ILoggerFactory loggerFactory)
	{
		_ParentSoftware = parentSoftware ?? throw new ArgumentNullException(nameof(parentSoftware));
		_LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
		_Logger = new Logger<SoftwareConflictModel>(loggerFactory);

		_SoftwareListListener = weakEventListenerService.CreateWeakEnumerableEventListener();
		// Subscribes to the root software list, so that additions or removals there clear the
		// cached matches.
		_SoftwareListListener.Register(_ParentSoftware.ParentRoot.SoftwareList);
		_SoftwareListListener.CollectionChanged += (_, _) =>
		{
			_SoftwareList = null;
			OnPropertyChanged(nameof(SoftwareList));
		};
		_Logger.LogTrace("Model is created");
	}

	#endregion

	#region Methods

	#region Overrides of BaseModel<DependenciesDataConflict>

	/// <inheritdoc/>
	protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
	{
		base.OnDataChanged(changes);

		// Ranges are rebuilt before the cache is cleared so that the recomputed list filters with
		// the new ranges.
		if (CheckChain(changes, _VersionRangeChain, true))
		{
			UpdateVersionRanges();

			_SoftwareList = null;
			OnPropertyChanged(nameof(SoftwareList));

			_Logger.LogDebug("Updated version ranges of software conflict for '{software}': '{newVersionRange}'",
					_ParentSoftware.DisplayName?.FirstOrDefault(), Data.VersionRange);
		}

		// A name change clears the cache too, because matching compares each entry's name with
		// Data.Name.
		if (CheckChain(changes, _NameChain, false))
		{
			_SoftwareList = null;
			OnPropertyChanged(nameof(Name));
			OnPropertyChanged(nameof(SoftwareList));

			_Logger.LogDebug("Updated name of software conflict for '{software}': '{newName}'",
					_ParentSoftware.DisplayName?.FirstOrDefault(), Data.Name);
		}
	}

	#endregion

	/// <summary>
	/// Gets a list of <see cref="ISoftware"/> that conflict.
	/// </summary>
	/// <returns>List of <see cref="ISoftware"/>.</returns>
	private IReadOnlyList<ISoftware> GetSoftwareList()
	{
		// Without data there is nothing to match against, so an empty list is returned.
		if (Data == null)
		{
			return new List<ISoftware>();
		}

		// An entry matches when its name equals Data.Name and either no ranges exist or any range
		// is invalid or contains its version. So with no ranges every same-named entry matches,
		// and one invalid range also lets every version through.
		return [.. _ParentSoftware.ParentRoot.SoftwareList.Where(
					s => s.Name == Data.Name && (VersionRanges.Count == 0 ||
					VersionRanges.Any(vr => !vr.IsValid || vr.IsInRange(s.Version))))];
	}

	/// <summary>
	/// Updates <see cref="VersionRanges"/> of the conflict.
	/// </summary>
	private void UpdateVersionRanges()
	{
		if (Data != null)
		{
			// Null, empty or whitespace range strings are skipped, and a null VersionRange yields
			// an empty list instead of failing.
			VersionRanges = [.. Data.VersionRange?.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => new VersionRange(s, _LoggerFactory)) ?? []];
			OnPropertyChanged(nameof(VersionRanges));
		}
	}

	#endregion

	#region Properties

	/// <inheritdoc/>
	public IReadOnlyList<IVersionRange> VersionRanges { get; private set; } = [];

	/// <inheritdoc/>
	public string Name => Data.Name;

	/// <inheritdoc/>
	public IReadOnlyList<ISoftware> SoftwareList => _SoftwareList ?? (_SoftwareList = GetSoftwareList())!;

	/// <summary>
	/// Property-path strings that CheckChain in OnDataChanged looks for among the reported changes.
	/// </summary>
	private static readonly string _NameChain = GetPropertyChain(x => x.Name!);
	private static readonly string _VersionRangeChain = GetPropertyChain(x => x.VersionRange!);

	#endregion
}
