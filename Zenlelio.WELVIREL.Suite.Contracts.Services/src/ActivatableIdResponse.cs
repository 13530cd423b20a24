/*
 * Carries the outcome of checking license activatable ids: the accepted ones as
 * ILicenseActivatableId objects, and the rejected ones, each with its technology and a localized
 * message.
 */
using System.Collections.Generic;

using JetBrains.Annotations;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    [PublicAPI]
    public readonly record struct ActivatableIdResponse(
        IReadOnlyList<ILicenseActivatableId> Valid,
        IReadOnlyList<InvalidLicenseActivatableId> Invalid
    );

    [PublicAPI]
    public readonly record struct InvalidLicenseActivatableId(
        string Id,
        LicenseTechnology Technology,
        ILocalizationData Message
    );
}
