/*
 * Decides which file extensions a solution's projects may use, widening the list declared in the
 * data with older extensions for specific solutions of one software name and version range.
 * GetProjectExtensions applies the software name and major version guards and returns the caller's
 * list untouched when they fail. Otherwise GetLegacyExtensionsToAdd maps the solution ID and major
 * year to the extra extensions, and the merged result is deduplicated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
  internal static class ProjectExtensionsHelpers
  {
    #region Constants

    internal const string ZENLELIO_INSPECT_NAME = "ZENLELIO-INSPECT";

    /// <summary>
    /// Solution IDs are matched in GetLegacyExtensionsToAdd as exact, case-sensitive strings, so
    /// the same ID written in lower case finds no entry.
    /// </summary>
    internal const string CORRELATE_SOLUTION_ID = "99A8728D-F97D-486A-86E8-415D0302048A";
    internal const string CMM_SOLUTION_ID = "A5C73BAA-8A9A-7257-BFCA-69AD63C78F39";
    internal const string VMM_SOLUTION_ID = "A5B734AA-89EA-7837-BFCA-698D4AC7E239";
    internal const string INSPECT_VIEWER_SOLUTION_ID = "90378353-3336-4E59-AB47-050AEEB1FD27";
    internal const string AIRFOIL_SOLUTION_ID = "9BACC8A4-90E1-4AA2-8AB6-CD35245C0D6B";
    internal const string OPTICAL_SOLUTION_ID = "AD2B0D55-EDB8-4CD6-8D3C-30C22F089DE6";
    internal const string X_RAY_SOLUTION_ID = "C3754605-075C-490A-A543-704325122093";

    internal const string LEGACY_EXTENSION = "ginspect";
    internal const string CORRELATE_EXTENSION = "gcorrelate";
    internal const string INSPECT_EXTENSION = "zinspect";

    private const int _VERSION_2021 = 2021;
    private const int _VERSION_2022 = 2022;
    private const int _VERSION_2023 = 2023;
    private const int _VERSION_2024 = 2024;
    private const int _VERSION_2025 = 2025;
    private const int _VERSION_2026 = 2026;
    #endregion

    #region Methods

    /// <summary>
    /// Adds the older project extensions to the list that the data declares. This only happens for
    /// ZENLELIO-INSPECT (ordinal, case-sensitive) with a major version up to 2026, excluding 2024.
    /// </summary>
    public static IReadOnlyList<string> GetProjectExtensions(
      List<string> dataExtensions,
      string solutionId,
      string softwareName,
      Version majorVersion)
    {
      ArgumentNullException.ThrowIfNull(dataExtensions);
      ArgumentException.ThrowIfNullOrWhiteSpace(solutionId);
      ArgumentException.ThrowIfNullOrWhiteSpace(softwareName);
      ArgumentNullException.ThrowIfNull(majorVersion);

      if (!string.Equals(softwareName, ZENLELIO_INSPECT_NAME, StringComparison.Ordinal) ||
        majorVersion.Major == _VERSION_2024 || majorVersion.Major > _VERSION_2026)
      {
        // The caller's own list instance comes back here, not a copy.
        return dataExtensions;
      }

      var legacyExtensionsToAdd = GetLegacyExtensionsToAdd(solutionId, majorVersion.Major);

      if (legacyExtensionsToAdd is null)
      {
        return dataExtensions;
      }

      // An ordinal HashSet drops duplicates, both those already in the data and those added. For
      // example, data ["zinspect"] for the correlate solution at 2023 gains "gcorrelate" and keeps
      // a single "zinspect".
      return new HashSet<string>(dataExtensions.Concat(legacyExtensionsToAdd), StringComparer.Ordinal).ToArray();
    }

    private static string[]? GetLegacyExtensionsToAdd(
      string solutionId,
      int majorVersion)
    {
      // Years are compared on the major number only. Several ranges run up to 2026 and so include
      // 2024, but GetProjectExtensions has already returned before calling here for 2024. Any
      // unlisted pair yields null, for example the CMM solution at 2023, and the data list is then
      // kept unchanged.
      return solutionId switch
      {
        CORRELATE_SOLUTION_ID when majorVersion is >= _VERSION_2021 and <= _VERSION_2022 => [CORRELATE_EXTENSION],
        CORRELATE_SOLUTION_ID when majorVersion is >= _VERSION_2023 and <= _VERSION_2026 => [CORRELATE_EXTENSION, INSPECT_EXTENSION],
        CMM_SOLUTION_ID when majorVersion is _VERSION_2025 or _VERSION_2026 => [LEGACY_EXTENSION, INSPECT_EXTENSION],
        VMM_SOLUTION_ID when majorVersion is _VERSION_2025 or _VERSION_2026 => [LEGACY_EXTENSION, INSPECT_EXTENSION],
        INSPECT_VIEWER_SOLUTION_ID when majorVersion == _VERSION_2023 => [LEGACY_EXTENSION, INSPECT_EXTENSION],
        AIRFOIL_SOLUTION_ID when majorVersion is >= _VERSION_2021 and <= _VERSION_2022 => [LEGACY_EXTENSION],
        AIRFOIL_SOLUTION_ID when majorVersion == _VERSION_2023 => [LEGACY_EXTENSION, INSPECT_EXTENSION],
        OPTICAL_SOLUTION_ID when majorVersion is >= _VERSION_2021 and <= _VERSION_2022 => [LEGACY_EXTENSION],
        OPTICAL_SOLUTION_ID when majorVersion is >= _VERSION_2023 and <= _VERSION_2026 => [LEGACY_EXTENSION, INSPECT_EXTENSION],
        X_RAY_SOLUTION_ID when majorVersion is >= _VERSION_2021 and <= _VERSION_2022 => [LEGACY_EXTENSION],
        X_RAY_SOLUTION_ID when majorVersion is >= _VERSION_2023 and <= _VERSION_2026 => [LEGACY_EXTENSION, INSPECT_EXTENSION],
        _ => null,
      };
    }
    #endregion
  }
}
