using System.Collections.Generic;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Describes the job execution context of a license activation and installation job.
    /// </summary>
    public interface IActivateAndInstallLicenseJobContext : ILicenseJobContext
    {
        /// <summary>
        /// Gets all products that are available for activation.
        /// </summary>
        /// <returns>The list of products available for activation.</returns>
        IReadOnlyList<Activatable> GetActivatableItems();

        /// <summary>
        /// Gets the list of activatable IDs resolved from user input (Activation IDs, Entitlement IDs, and/or Ticket IDs)
        /// </summary>
        IThreadSafeObservableCollection<ILicenseActivatableId> ActivatableIds { get; }

        /// <summary>
        /// Gets the target ID for which the dongle lock criteria applies
        /// (e.g. the Entitlement ID or Ticket ID, to which the RTN dongle is bound via a dongle key).
        /// </summary>
        string DongleLockCriteriaTargetId { get; }
    }
}
