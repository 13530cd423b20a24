using System;
using System.Collections.Generic;
using System.Net;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Comparer class to monnitor adding the WMT cookie in the <see cref="CookieContainer"/>
/// in order to avoid adding multiple times the same cookie.
/// </summary>
internal class CookieComparer : IEqualityComparer<Cookie>
{
    public bool Equals(Cookie x, Cookie y)
    {
        if (ReferenceEquals(x, y))
        {
            return true;
        }

        if (x is null || y is null)
        {
            return false;
        }

        // Two cookies are equal when their names match in any case, their paths match exactly,
        // their domains match apart from a leading dot, and their versions are the same. For
        // example, ".example.com" equals "EXAMPLE.com".
        return
            string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(x.Path, y.Path, StringComparison.Ordinal) &&
            EqualDomains(x.Domain, y.Domain) &&
            x.Version == y.Version;
    }

    /// <summary>
    /// The hash uses the same rules as equality, with the name and domain ignoring case and the
    /// domain's leading dots trimmed, so equal cookies always hash the same.
    /// </summary>
    public int GetHashCode(Cookie obj)
    {
        return HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name ?? string.Empty),
            obj.Path,
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Domain?.TrimStart('.') ?? string.Empty),
            obj.Version);
    }

    private static bool EqualDomains(string x, string y)
    {
        /// Normalize possible leading dot of domain
        string normalizedY = y?.TrimStart('.');
        string normalizedX = x?.TrimStart('.');
        return string.Equals(normalizedX, normalizedY, StringComparison.OrdinalIgnoreCase);
    }
}
