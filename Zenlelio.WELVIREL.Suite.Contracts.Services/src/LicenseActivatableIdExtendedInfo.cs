/*
 * Extra details for a license activatable id: its type and a mutable list of products.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    [PublicAPI]
    public record LicenseActivatableIdExtendedInfo(
        LicenseActivatableIdType Type,
        IList<ILicenseActivatableProduct> Products
    );
}
