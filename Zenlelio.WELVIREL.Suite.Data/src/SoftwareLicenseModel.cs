/*
 * Wraps a software and license data set as a license model that raises property change
 * notifications when the underlying data changes. Static property chains, built once for the type,
 * name the data paths that a change can touch. The constructor registers the Name, Category and
 * Section chains against those property names. OnDataChanged recomputes the cached DisplayName and
 * Technology values and raises their notifications itself. Category and Section are looked up by
 * name in the owning software on each read, and Type, ExpiryDate and IsAvailable come from the
 * license given at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Licensable software.
    /// </summary>
    internal sealed class SoftwareLicenseModel : BaseModel<SoftwareLicenseDataSet>, ISoftwareLicense
    {
        #region Fields

        /// <summary>
        /// Built once and shared by every instance, these chains are what the registrations and the
        /// CheckChain calls compare against.
        /// </summary>
        private static readonly string _NameChain = BaseModel<SoftwareLicenseDataSet>.GetPropertyChain(x => x.License.Name);
        private static readonly string _DisplayNameChain = BaseModel<SoftwareLicenseDataSet>.GetPropertyChain(x => x.License.DisplayName);
        private static readonly string _TechnologyChain = BaseModel<SoftwareLicenseDataSet>.GetPropertyChain(x => x.Software.LicenseTechnology);
        private static readonly string _CategoryChain = BaseModel<SoftwareLicenseDataSet>.GetPropertyChain(x => x.License.LicenseCategory);
        private static readonly string _SectionChain = BaseModel<SoftwareLicenseDataSet>.GetPropertyChain(x => x.License.LicenseSection);

        /// <summary>
        /// Owning software, whose category and section lists resolve Category and Section by exact
        /// invariant-culture name match, taking the first match.
        /// </summary>
        private readonly ISoftware _Software;
        private readonly ILogger<SoftwareLicenseModel> _Logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates and initializes a new instance of <see cref="SoftwareLicenseModel"/> class.
        /// </summary>
        /// <param name="software">Software the license belongs to.</param>
        /// <param name="license">Associated license.</param>
        /// <param name="loggerFactory">Injected logger factory used to create logger.</param>
        /// <exception cref="ArgumentNullException"><paramref name="software"/> and/or <paramref name="loggerFactory"/> are null.</exception>
        public SoftwareLicenseModel(ISoftware software, ILicense license, ILoggerFactory loggerFactory)
        {
            _Software = software ?? throw new ArgumentNullException(nameof(software));
            // The license is not null-checked: with null, IsAvailable is false and Type and
            // ExpiryDate are null.
            License = license;
            _Logger = new Logger<SoftwareLicenseModel>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));

            // These three properties are read live from the data, so they only need their chains
            // mapped to property names here rather than handling in OnDataChanged.
            RegisterNotification(_NameChain, nameof(Name));
            RegisterNotification(_CategoryChain, nameof(Category));
            RegisterNotification(_SectionChain, nameof(Section));

            _Logger.LogTrace("Model is created");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Triggers PropertyChangedEvent to indicate software and license data changed.
        /// </summary>
        protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
        {
            // Base handling runs before the cached values are recomputed.
            base.OnDataChanged(changes);

            // A change to either the name or the display name chain rebuilds the dictionary; only
            // the display name check passes true.
            if (CheckChain(changes, _NameChain) || CheckChain(changes, _DisplayNameChain, true))
            {
                // DisplayName stays null until a matching change reaches this point.
                DisplayName = GetCultureDictionary(Data!.License!.DisplayName, Data.License.Name, _Logger);

                OnPropertyChanged(nameof(DisplayName));
                // OneLineDisplayName returns the same dictionary, so it needs its own
                // notification.
                OnPropertyChanged(nameof(OneLineDisplayName));

                _Logger.LogDebug("License display name changed to {displayName} for {software}", DisplayName, Data.Software!.DisplayName?.FirstOrDefault());
            }

            if (CheckChain(changes, _TechnologyChain))
            {
                // Parsing ignores case, so "ABC" and "abc" match the same member; unparsable or
                // null text falls back to default(LicenseTechnology).
                Technology = Enum.TryParse<LicenseTechnology>(Data!.Software!.LicenseTechnology, true, out var technology) ? technology : default;

                OnPropertyChanged(nameof(Technology));

                // Only the first display name entry of the software is logged, or null if it has
                // none.
                _Logger.LogDebug("License technology changed to {technology} for {software}", Technology, Data.Software!.DisplayName?.FirstOrDefault());
            }
        }

        #endregion

        #region Properties

        /// <inheritdoc/> 
        public string Name => Data!.License!.Name!;

        /// <inheritdoc/> 
        public IReadOnlyDictionary<SuiteCulture, string> DisplayName { get; private set; }

        /// <inheritdoc/> 
        public IReadOnlyDictionary<SuiteCulture, string> OneLineDisplayName => DisplayName;

        /// <inheritdoc/> 
        public LicenseTechnology Technology { get; private set; }

        /// <inheritdoc/> 
        public ILicenseCategory Category => _Software.LicenseCategories?.FirstOrDefault(l => string.Equals(l.Name, Data!.License!.LicenseCategory, StringComparison.InvariantCulture));

        /// <inheritdoc/> 
        public ILicenseSection Section => _Software.LicenseSections?.FirstOrDefault(l => string.Equals(l.Name, Data!.License!.LicenseSection, StringComparison.InvariantCulture));

        /// <inheritdoc/> 
        public LicenseType? Type => License?.Type;

        /// <inheritdoc/> 
        public DateTime? ExpiryDate => License?.ExpiryDate;

        /// <inheritdoc/> 
        public bool IsAvailable => License != null;

        /// <summary>
        /// License associated with the software.
        /// </summary>
        internal ILicense License { get; }

        #endregion

    }
}
