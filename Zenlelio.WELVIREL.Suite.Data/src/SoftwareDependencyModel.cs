/*
 * Builds the view of one software dependency from its data set: the candidate software entries,
 * the version ranges, the preferred version and the licenses that apply. SoftwareList is taken
 * from the parent's root software list, keeping entries whose name matches the dependency and
 * whose type is Component, and which are either installed or fall in a version range, have an
 * allowed release state and are licensed. The result is cached in _SoftwareList and cleared
 * whenever the root list, the parent's licenses, the logged-in user, or the dependency's name or
 * version-range data change, each time raising SoftwareList so bound views re-read it. The
 * GetNewest and parallel-installed queries all work on that cached list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal sealed class SoftwareDependencyModel : BaseModel<DependenciesDataSet>, ISoftwareDependency
    {
        #region Private

        /// <summary>
        /// Property chains are built once per type and compared in OnDataChanged against the chains
        /// reported as changed.
        /// </summary>
        private static readonly string _NameChain = GetPropertyChain(x => x.Dependency.Name);
        private static readonly string _VersionRangeChain = GetPropertyChain(x => x.Dependency.VersionRange);
        private static readonly string _PreferredVersionChain = GetPropertyChain(x => x.Dependency.PreferredVersion);
        private static readonly string _LicensesChain = GetPropertyChain(x => x.Dependency.Licenses);

        private readonly ISoftwareExt _ParentSoftware;
        private readonly ILoginServiceContract _LoginService;
        private readonly ILoggerFactory _LoggerFactory;
        private readonly ILogger<SoftwareDependencyModel> _Logger;
        private readonly IUIWeakEnumerableEventListenerExt _SoftwareListListener;
        private readonly IUIWeakEnumerableEventListenerExt _LicensesListener;

        /// <summary>
        /// Null means stale; the next SoftwareList read rebuilds it through GetSoftwareList.
        /// </summary>
        private IReadOnlyList<ISoftware>? _SoftwareList;

        #endregion // Private

        #region Constructor

        public SoftwareDependencyModel(ISoftwareExt parentSoftware, ILoginServiceContract loginService, IUIWeakEventListenerServiceExt weakEventListenerService, ILoggerFactory loggerFactory)
        {
            _ParentSoftware = parentSoftware ?? throw new ArgumentNullException(nameof(parentSoftware));
            _LoginService = loginService;
            _LoggerFactory = loggerFactory;
            _Logger = new Logger<SoftwareDependencyModel>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));

            RegisterNotification(_PreferredVersionChain, nameof(PreferredVersion), false);

            _SoftwareListListener = weakEventListenerService.CreateWeakEnumerableEventListener();
            _SoftwareListListener.Register(_ParentSoftware.ParentRoot.SoftwareList);
            _SoftwareListListener.CollectionChanged += (_, _) =>
            {
                _SoftwareList = null;
                OnPropertyChanged(nameof(SoftwareList));
            };

            _LicensesListener = weakEventListenerService.CreateWeakEnumerableEventListener();
            // Licenses are refreshed before the cache is cleared, so that GetIsLicensed sees the
            // new AvailableLicenses when SoftwareList is next rebuilt.
            _LicensesListener.Register(_ParentSoftware.AvailableLicenses);
            _LicensesListener.CollectionChanged += (_, _) =>
            {
                UpdateLicenses();
                _SoftwareList = null;
                OnPropertyChanged(nameof(SoftwareList));
            };

            // The user matters because HasValidReleaseState lets admins see non-final releases.
            _LoginService.PropertyChanged+= (_, args) =>
            {
                if (args.PropertyName == nameof(ILoginServiceContract.User))
                {
                    // Invalidate cached SoftwareList to respect current user's license
                    _SoftwareList = null;
                    OnPropertyChanged(nameof(SoftwareList));
                }
            };

            _Logger.LogTrace("Model is created");
        }

        #endregion // Constructor

        #region Methods

        [ExcludeFromCodeCoverage(Justification = "No functionality to test")]
        public ISoftware? GetNewestInstalledSoftware()
        {
            return GetNewestInstalledSoftwareInt(SoftwareList, IsInVersionRange);
        }

        [ExcludeFromCodeCoverage(Justification = "No functionality to test")]
        public ISoftware? GetNewestAvailableSoftware()
        {
            // Passed as a delegate so the newest installed entry is computed from the same
            // SoftwareList inside the helper.
            return GetNewestAvailableSoftwareInt(SoftwareList, () => GetNewestInstalledSoftware(), PreferredVersion);
        }

        [ExcludeFromCodeCoverage(Justification = "No functionality to test")]
        public IReadOnlyList<ISoftware> GetParallelInstalledSoftwareList()
        {
            return GetParallelInstalledSoftwareListInt(Data, SoftwareList, () => GetNewestInstalledSoftware());
        }

        #region BaseModel overrides

        protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
        {
            base.OnDataChanged(changes);

            // Ranges are rebuilt before the cache is cleared; otherwise a rebuilt SoftwareList
            // would still filter with the old ranges.
            if (CheckChain(changes, _VersionRangeChain, true))
            {
                UpdateVersionRanges();
                _SoftwareList = null;
                OnPropertyChanged(nameof(SoftwareList));
                _Logger.LogDebug("Updated version ranges of software dependency for '{software}': '{newVersionRange}'", _ParentSoftware.DisplayName?.FirstOrDefault(), Data.Dependency.VersionRange);
            }

            // A new name changes which entries IsValidSoftwareType accepts, so both Name and
            // SoftwareList are raised.
            if (CheckChain(changes, _NameChain, false))
            {
                _SoftwareList = null;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(SoftwareList));
                _Logger.LogDebug("Updated name of software dependency for '{software}': '{newName}'", _ParentSoftware.DisplayName?.FirstOrDefault(), Data.Dependency.Name);
            }

            if (CheckChain(changes, _LicensesChain, true))
            {
                UpdateLicenses();
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Picks the highest installed version that lies in a range; for example, with 2.0 and 1.0
        /// installed and a 1.x range, it returns 1.0. With no match, it returns null if something
        /// is installed and some uninstalled entry allows parallel installation; otherwise it
        /// returns the highest installed version, whether in range or not, or null when nothing is
        /// installed.
        /// </summary>
        private static ISoftware? GetNewestInstalledSoftwareInt(IReadOnlyList<ISoftware> softwareList, Func<Version?, bool> isInVersionRange)
        {
            var installedSoftware = softwareList
                .Where(software => software.IsInstalled)
                .OrderByDescending(software => software.Version)
                .ToList();
            // The list is sorted in descending order, so the first match is the highest version in
            // range.
            var versionMatch = installedSoftware.FirstOrDefault(software => isInVersionRange(software.Version));
            if (versionMatch != null)
            {
                return versionMatch;
            }

            bool isAnyInstalled = softwareList.Any(software => !software.IsInstalled && software.ParallelInstallationAllowed);
            if (installedSoftware.Count > 0 &&
                isAnyInstalled)
            {
                // if at least one parallel software installation is possible
                // do not update installed -> let user choose if updates are available
                return null;
            }

            return installedSoftware.FirstOrDefault();
        }

        /// <summary>
        /// With 1.0 installed, 1.5 and 2.0 available and 1.5 preferred, the update list is {1.5,
        /// 2.0} and 1.5 is returned. With nothing installed and a preferred version above
        /// everything available, the update list is empty, so the full available list is kept and
        /// the highest version is returned.
        /// </summary>
        private static ISoftware? GetNewestAvailableSoftwareInt(IReadOnlyList<ISoftware> softwareList, Func<ISoftware?> getNewestInstalledSoftware, Version? preferredVersion)
        {
            var availableSoftwareList = softwareList
                .Where(software => !software.IsInstalled && software.IsAvailableInUpdateSource)
                .ToList();

            var installedVersion = getNewestInstalledSoftware()?.Version;
            var updateList = availableSoftwareList
                .Where(software => (installedVersion is null || software.Version > installedVersion) &&  // if installed software is present, available software needs to be newer
                                   (preferredVersion is null || software.Version >= preferredVersion))  // if a preferred version is set
                .ToList();
            // When something is installed, an empty update list is kept, so the result is null
            // when nothing newer exists.
            if (installedVersion is not null || 
                updateList.Count > 0)
            {
                availableSoftwareList = updateList;
            }

            // SingleOrDefault throws InvalidOperationException if two available entries share the
            // preferred version.
            var preferedMatch = preferredVersion is not null
                ? availableSoftwareList.SingleOrDefault(software => software.Version == preferredVersion)
                : null;
            return preferedMatch ?? availableSoftwareList.MaxBy(software => software.Version);
        }

        /// <summary>
        /// Returns the installed entries other than the newest one, that is the versions installed
        /// side by side with it.
        /// </summary>
        private static IReadOnlyList<ISoftware> GetParallelInstalledSoftwareListInt(IData data, IReadOnlyList<ISoftware> softwareList, Func<ISoftware?> getNewestInstalledSoftware)
        {
            if (data == null)
            {
                return Array.Empty<ISoftware>();
            }

            var installedVersion = getNewestInstalledSoftware()?.Version;
            var parallelList = softwareList
                .Where(software => software.IsInstalled &&
                                   software.Version != installedVersion)
                .ToList();
            return parallelList;
        }

        private IReadOnlyList<ISoftware> GetSoftwareList()
        {
            if (Data == null)
            {
                return Array.Empty<ISoftware>();
            }

            // Installed entries only need the right name and type. Uninstalled ones must also pass
            // the range, release-state and license checks.
            var compatibleSoftware = _ParentSoftware.ParentRoot.SoftwareList
                .Where(s => IsValidSoftwareType(s) &&
                            (s.IsInstalled ||
                             (IsInVersionRange(s.Version) && HasValidReleaseState(s.ReleaseState) && GetIsLicensed())))
                .ToList();
            return compatibleSoftware;
        }

        /// <summary>
        /// Licensing is assumed in two cases: an installed component either disallows parallel
        /// installation or shares the major version with Data.Software, or the dependency lists no
        /// licenses. Otherwise one listed name must equal an available license's name, compared
        /// case-sensitively and culture-invariantly.
        /// </summary>
        private bool GetIsLicensed()
        {
            if (Data == null)
            {
                return false;
            }

            var isParallelInstalled = _ParentSoftware.ParentRoot.SoftwareList
                .Any(s => IsValidSoftwareType(s) &&
                          s.IsInstalled &&
                          (!s.ParallelInstallationAllowed || 
                           s.MajorVersion == Data.Software.MajorVersion));
            if (isParallelInstalled ||
                Data.Dependency.Licenses == null || Data.Dependency.Licenses.Count == 0)
            {
                return true;
            }

            var isLicensed = Data.Dependency.Licenses.Any(licenseName => AvailableLicenses.Any(license => string.Equals(licenseName, license.Name, StringComparison.InvariantCulture)));
            return isLicensed;
        }

        private bool IsValidSoftwareType(ISoftware software)
        {
            if (Data == null)
            {
                return false;
            }

            return software.Name == Data.Dependency.Name && software.Type == SoftwareType.Component;
        }

        private bool IsInVersionRange(Version? version)
        {
            // An empty range list accepts every version. Invalid ranges are ignored, so a list
            // that holds only invalid ranges accepts nothing.
            return VersionRanges.Count == 0 || VersionRanges.Any(vr => vr.IsValid && vr.IsInRange(version));
        }

        private bool HasValidReleaseState(SoftwareReleaseState releaseState)
        {
            // Non-final releases count only when the parent allows all release states or the user
            // is an admin.
            return releaseState == SoftwareReleaseState.Final ||
                   _ParentSoftware.ReleaseState == SoftwareReleaseState.All ||
                   _LoginService.GetUserType() == UserType.Admin;
        }

        private void UpdateVersionRanges()
        {
            if (Data == null)
            {
                return;
            }

            // Blank entries are dropped, and a null VersionRange gives an empty list, which
            // accepts all versions.
            VersionRanges = Data.Dependency.VersionRange?.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => new VersionRange(s, _LoggerFactory)).ToList() ?? [];
            OnPropertyChanged(nameof(VersionRanges));
        }

        private void UpdateLicenses()
        {
            if (Data == null)
            {
                return;
            }

            // Keeps only the dependency's license names that also appear, matched exactly, in
            // Data.Software.Licenses.
            var dataLicenses = Data.Dependency.Licenses?
                .Select(l => Data.Software.Licenses.FirstOrDefault(sl => sl.Name == l)?.Name)
                .Where(l => l != null)
                .ToList();
            // Parent licenses are then matched against those names ignoring case, unlike the
            // culture-invariant, case-sensitive comparison in GetIsLicensed.
            AvailableLicenses = _ParentSoftware.AvailableLicenses?
                .Where(license => dataLicenses?.Any(s => string.Equals(s, license.Name, StringComparison.InvariantCultureIgnoreCase)) == true)
                .ToList()!;
            OnPropertyChanged(nameof(AvailableLicenses));
            // IsLicensed is computed on every read, so only the change notification is needed
            // here.
            OnPropertyChanged(nameof(IsLicensed));
        }

        #endregion

        #endregion // Methods

        #region Properties

        public string? Name => Data!.Dependency.Name;
        public IReadOnlyList<IVersionRange> VersionRanges { get; private set; } = [];
        /// <summary>
        /// Built lazily on first read after each invalidation.
        /// </summary>
        public IReadOnlyList<ISoftware> SoftwareList => _SoftwareList ??= GetSoftwareList();
        /// <summary>
        /// An empty or unparsable value gives null, which means no preferred version.
        /// </summary>
        public Version? PreferredVersion => Version.TryParse(Data!.Dependency.PreferredVersion, out var version) ? version : null;
        public IReadOnlyList<ISoftwareLicense> AvailableLicenses { get; private set; } = [];
        public bool IsLicensed => GetIsLicensed();
        public bool IsEnabled => Data!.Dependency.IsEnabled;

        #endregion // Properties
    }
}
