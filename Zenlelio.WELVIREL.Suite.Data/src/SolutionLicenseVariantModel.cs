using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.LicenseRequirement;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using static System.StringSplitOptions;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Represents the model of a license variant of a solution.
    /// </summary>
    internal sealed class SolutionLicenseVariantModel : BaseModel<SolutionLicenseVariantDataSet>, ISolutionLicenseVariant
    {
        #region Constants

        private const String _PRO_LICENSE_VARIANT_KEY = "pro";
        private const String _TRIAL_LICENSE_VARIANT_KEY = "trial";
        private const String _FREE_LICENSE_VARIANT_KEY = "free";
        private const String _VIEWER_LICENSE_VARIANT_KEY = "viewer";

        #endregion

        #region Fields

        private readonly ILogger<SolutionLicenseVariantModel> _Logger;
        private readonly IUIWeakEnumerableEventListenerExt _LicensesListener;

        #region Property chains

        private static readonly String _LicenseTypeChain = GetPropertyChain((SolutionLicenseVariantDataSet x) => x.LicenseType);
        private static readonly String _DisplayNameChain = GetPropertyChain((SolutionLicenseVariantDataSet x) => x.LicenseVariant.DisplayName);
        private static readonly String _LicensesChain = GetPropertyChain((SolutionLicenseVariantDataSet x) => x.LicenseVariant.Licenses);
        private static readonly String _StoreProductIdChain = GetPropertyChain((SolutionLicenseVariantDataSet x) => x.LicenseVariant.StoreProductID);

        #endregion

        #region Localization keys

        private static readonly Dictionary<SolutionLicenseType, LocalizationKey> _LocalizationKeys = new Dictionary<SolutionLicenseType, LocalizationKey>
        {
            { SolutionLicenseType.Pro, LocalizationKey.SolutionLicenseVariant_DisplayName_Pro },
            { SolutionLicenseType.Trial, LocalizationKey.SolutionLicenseVariant_DisplayName_Trial },
            { SolutionLicenseType.Free, LocalizationKey.SolutionLicenseVariant_DisplayName_Free },
            { SolutionLicenseType.Viewer, LocalizationKey.LicenseType_Viewer }
        };

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new model of a <see cref="SolutionLicenseVariantDataSet"/> with the specified arguments.
        /// </summary>
        /// <param name="parentSolution">The parent solution.</param>
        /// <param name="weakEventListenerService">The service to create weak event listeners.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        public SolutionLicenseVariantModel(ISolutionExt parentSolution, IUIWeakEventListenerServiceExt weakEventListenerService, ILoggerFactory loggerFactory)
        {
            // Every argument is checked before anything is registered, so a failed construction
            // leaves no listener attached.
            ArgumentNullException.ThrowIfNull(weakEventListenerService);

            ParentSolution = parentSolution ?? throw new ArgumentNullException(nameof(parentSolution));
            _Logger = new Logger<SolutionLicenseVariantModel>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));

            // StoreProductId is read through to the data, so it is raised from the data chain
            // rather than stored.
            RegisterNotification(_StoreProductIdChain, nameof(StoreProductId), false);

            // The listener holds the parent's license collection weakly, so the parent collection
            // does not keep this model alive. Any add, remove or reset re-evaluates the license
            // state.
            _LicensesListener = weakEventListenerService.CreateWeakEnumerableEventListener();
            _LicensesListener.Register(ParentSolution.ParentSoftware.AvailableLicenses);
            _LicensesListener.CollectionChanged += (Object _, NotifyCollectionChangedEventArgs _) => UpdateLicenseInformation();

            _Logger.LogTrace("Model is created");
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
        {
            base.OnDataChanged(changes);
            var displayNameChanged = CheckChain(changes, _DisplayNameChain, true);

            // A change to the variant key or to its license list alters both the license state and
            // the fallback display name, so the name is rebuilt whenever either changes, even if
            // the data's own display names did not.
            if (CheckChain(changes, _LicenseTypeChain) || CheckChain(changes, _LicensesChain, true))
            {
                UpdateLicenseInformation();
                displayNameChanged = true;
            }

            if (displayNameChanged)
            {
                // When the data supplies display names they win; otherwise the built-in name for
                // SolutionLicenseType is used for every SuiteCulture. That fallback depends on
                // SolutionLicenseType having just been set by UpdateLicenseInformation, and the
                // dictionary lookup throws for ViewerReferenz or Unknown, since only Pro, Trial,
                // Free and Viewer have keys.
                DisplayName = Data.LicenseVariant.DisplayName?.Count > 0
                    ? GetCultureDictionary(Data.LicenseVariant.DisplayName, Data.LicenseType, _Logger)
                    : Enum.GetValues<SuiteCulture>().ToDictionary(culture => culture, culture => ResourcesLocalization.Localize(_LocalizationKeys[SolutionLicenseType], CultureInfo.GetCultureInfo(culture.ToString())));
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        private void UpdateLicenseInformation()
        {
            // The licenses listener can fire before any data set has been assigned, so there is
            // nothing to evaluate yet.
            if (Data == null)
            {
                return;
            }

            var (variantLicenseType, includedLicenseTypes) = MapLicenseVariantKeyToLicenseType(Data.LicenseType);
            SolutionLicenseType = ConvertLicenseTypeToSolutionLicenseType(variantLicenseType);

            var requirement = GetLicenseRequirement(Data.LicenseVariant.Licenses);
            // Requirements are checked against the parent software's licenses as they are
            // installed now. A null result is reported as blocked.
            SolutionLicenseState = requirement?.GetSolutionLicenseState(ParentSolution.ParentSoftware.AvailableLicenses, includedLicenseTypes)
                                   ?? SolutionLicenseState.IsBlocked;

            OnPropertyChanged(nameof(SolutionLicenseType));
            OnPropertyChanged(nameof(SolutionLicenseState));
        }

        #region Mapping law

        /// <summary>
        /// Maps the specified license variant key (used in the data model) to the respective license type (used within the suite).
        /// </summary>
        /// <param name="licenseVariantKey">The license variant key to map into a license type.</param>
        /// <returns>
        ///   <para>Returns the respective license type as first value.</para>
        ///   <para>Returns the applicable license types as second value if the license variant applies to multiple license types. An empty list otherwise (if there is no such case).</para>
        /// </returns>
        private static (LicenseType? Variant, IReadOnlyList<LicenseType> Included) MapLicenseVariantKeyToLicenseType(String licenseVariantKey)
        {
            // Keys are compared in lower case with the invariant culture, so "Pro" and "PRO" both
            // map to the pro variant. The "viewer" key and any unrecognised key both yield no
            // license type and an empty included list.
            return licenseVariantKey.ToLower(CultureInfo.InvariantCulture) switch
            {
                _PRO_LICENSE_VARIANT_KEY => (LicenseType.Professional, new List<LicenseType> { LicenseType.Professional, LicenseType.Referenz }),
                _TRIAL_LICENSE_VARIANT_KEY => (LicenseType.Evaluation, new List<LicenseType> { LicenseType.Professional, LicenseType.Referenz, LicenseType.Evaluation }),
                _FREE_LICENSE_VARIANT_KEY => (LicenseType.Light, new List<LicenseType> { LicenseType.Professional, LicenseType.Referenz, LicenseType.Evaluation, LicenseType.Light }),
                _VIEWER_LICENSE_VARIANT_KEY => (null, Array.Empty<LicenseType>()),
                _ => (null, Array.Empty<LicenseType>())
            };
        }

        /// <summary>
        /// Converts a <see cref="LicenseType"/> into its respective <see cref="SolutionLicenseType"/>.
        /// </summary>
        /// <param name="licenseType">The license type to convert.</param>
        /// <returns>Returns the corresponding solution license type.</returns>
        private static SolutionLicenseType ConvertLicenseTypeToSolutionLicenseType(LicenseType? licenseType)
        {
            // A null type, which is what the viewer key and any unknown key produce, becomes
            // Viewer. Unknown is returned only for a LicenseType value not listed here.
            return licenseType switch
            {
                LicenseType.Referenz => SolutionLicenseType.ViewerReferenz,
                LicenseType.Evaluation => SolutionLicenseType.Trial,
                LicenseType.Light => SolutionLicenseType.Free,
                LicenseType.Professional => SolutionLicenseType.Pro,
                null => SolutionLicenseType.Viewer,
                _ => SolutionLicenseType.Unknown
            };
        }

        /// <summary>
        /// Returns the license requirement for a license variant.
        /// </summary>
        /// <remarks>
        /// This method transforms a list of license names - as given in the specification of a license variant -
        /// into an applicable license requirement, which evaluates the state of the solution.
        /// </remarks>
        /// <param name="licenseVariantLicenses">The licenses of a license variant to evaluate.</param>
        /// <returns>Returns the license requirement for this license variant.</returns>
        private static AndLicenseRequirement GetLicenseRequirement(IReadOnlyCollection<String> licenseVariantLicenses)
        {
            var requirements = new List<ILicenseRequirement>();

            if (licenseVariantLicenses != null)
            {
                foreach (var licenseName in licenseVariantLicenses)
                {
                    // An entry such as "A || B" is one requirement met by any of its alternatives.
                    // The parts are trimmed and empty parts dropped, so "A ||" leaves an OR with a
                    // single alternative.
                    if (licenseName.Contains("||", StringComparison.InvariantCulture))
                    {
                        var orLicenseNames = licenseName.Split("||", RemoveEmptyEntries | TrimEntries);
                        requirements.Add(new OrLicenseRequirement(orLicenseNames.Select(name => new SimpleLicenseRequirement(name)).ToList()));
                    }
                    else
                    {
                        requirements.Add(new SimpleLicenseRequirement(licenseName));
                    }
                }
            }

            // All entries must hold together. With a null or empty list the AND has no
            // requirements; how that evaluates is decided by AndLicenseRequirement.
            return new AndLicenseRequirement(requirements);
        }

        #endregion

        #endregion

        #region Properties

        /// <inheritdoc/>
        public IReadOnlyDictionary<SuiteCulture, String> DisplayName { get; private set; }

        /// <inheritdoc/>
        public SolutionLicenseType SolutionLicenseType { get; private set; }

        /// <inheritdoc/>
        public SolutionLicenseState SolutionLicenseState { get; private set; }

        /// <inheritdoc/>
        public String StoreProductId => Data.LicenseVariant.StoreProductID;

        private ISolutionExt ParentSolution { get; }

        #endregion
    }
}
