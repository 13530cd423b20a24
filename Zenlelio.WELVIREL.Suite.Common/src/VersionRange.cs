using System;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
///     Represents a NuGet version range.
///     Supports the syntax of NuGet's semantic versioning model with the following exceptions:
///     - Neither empty nor `*` versions are supported.
///     - `0` as major version is interpreted as `0.0`
///     - Single numbers as version definitions are accepted with a warning and interpreted as `x.0`
///     (`[1]` means the same as `[1.0]`).
///     - No prerelease syntax `-` is supported.
/// </summary>
/// <remarks>
///     Detail information regarding NuGet version ranges can be found
///     <a href="https://docs.microsoft.com/en-us/nuget/concepts/package-versioning#version-ranges">here</a>.
/// </remarks>
[DebuggerDisplay("Definition: {ToVersionString()}, Meaning: {ToString()}")]
public sealed class VersionRange : IVersionRange, IEquatable<VersionRange>
{
    /// <summary>
    ///     Gets the range containing all versions.
    /// </summary>
    public static readonly VersionRange EntireVersionsRange = new(_DEFAULT_RANGE, NullLoggerFactory.Instance);

    /// <summary>
    /// Parses as an inclusive minimum 0.0 with no maximum, which covers every version.
    /// </summary>
    private const string _DEFAULT_RANGE = "0.0";
    private const string _ALL_IN_RANGE = "(,)";

    private readonly Logger<VersionRange> _Logger;

    #region Construction

    /// <summary>
    ///     Initializes a new instance of the <see cref="VersionRange" /> class.
    /// </summary>
    /// <param name="range">Range to be specified, must follow the definition of NuGet version specifications.</param>
    /// <param name="loggerFactory">Logger instance used to trace potential failures or warnings during range definition handling.</param>
    public VersionRange(string range, ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(range);
        ArgumentNullException.ThrowIfNull(loggerFactory);

        _Logger = new(loggerFactory);

        // Only the space character is removed, so "[1.0, 2.0)" equals "[1.0,2.0)".
        string adaptedRange = range.Replace(" ", string.Empty, StringComparison.InvariantCulture);
        // Parsed as written, "(,)" would leave both bounds null and be invalid. Mapping it to the
        // default makes it equal EntireVersionsRange.
        if (adaptedRange == _ALL_IN_RANGE)
        {
            adaptedRange = _DEFAULT_RANGE;
        }

        (MinVersion, MaxVersion, IncludeMinVersion, IncludeMaxVersion) = GetIncludeMin(adaptedRange);
    }
    #endregion

    #region Implementation of IVersionRange

    /// <summary>
    ///     Gets the lower version bound.
    /// </summary>
    public Version MinVersion { get; }

    /// <summary>
    ///     Gets the upper version bound.
    /// </summary>
    public Version MaxVersion { get; }

    /// <summary>
    ///     Gets a value indicating if the lower bound shall be included within the range.
    /// </summary>
    public bool IncludeMinVersion { get; }

    /// <summary>
    ///     Gets a value indicating if the upper bound shall be included within the range.
    /// </summary>
    public bool IncludeMaxVersion { get; }

    /// <summary>
    ///     Gets a value indicating whether the version range is valid.
    /// </summary>
    public bool IsValid => MinVersion != null || MaxVersion != null;

    /// <summary>
    ///     Creates a human-readable description resulting from the range constraints specifications.
    /// </summary>
    public override string ToString()
    {
        // Checked before IsValid and before the bound formatting below.
        if (Equals(EntireVersionsRange))
        {
            return ResourcesLocalization.Localize(LocalizationKey.EntireVersionsRange);
        }

        if (!IsValid)
        {
            return ResourcesLocalization.Localize(LocalizationKey.InvalidVersionRange);
        }

        // An exact version such as "[1.2]" is shown as just "1.2".
        if (MinVersion != null && MinVersion == MaxVersion && IncludeMinVersion && IncludeMaxVersion)
        {
            return MinVersion.ToString();
        }

        // For example, "[1.0,2.0)" becomes "≥ 1.0 & < 2.0", and "(,2.0]" becomes "≤ 2.0".
        string text = string.Empty;

        if (MinVersion != null)
        {
            text += IncludeMinVersion ? "≥ " : "> ";
            text += MinVersion;
        }

        if (MaxVersion != null)
        {
            if (MinVersion != null)
            {
                text += " & ";
            }

            text += IncludeMaxVersion ? "≤ " : "< ";
            text += MaxVersion;
        }

        return text;
    }

    /// <summary>
    ///     Creates a version range string resulting from the range constraints specifications.
    /// </summary>
    /// <returns>
    ///     String representing the version constraints information.
    /// </returns>
    public string ToVersionString()
    {
        // A bracketless "1.0" is written back as "[1.0,)". The entire range gives an empty string
        // rather than "[0.0,)".
        if (!Equals(EntireVersionsRange))
        {
            char openBracket = IncludeMinVersion ? '[' : '(';
            string min = MinVersion?.ToString() ?? string.Empty;
            string max = MaxVersion?.ToString() ?? string.Empty;
            char closingBracket = IncludeMaxVersion ? ']' : ')';

            return $"{openBracket}{min},{max}{closingBracket}";
        }

        return string.Empty;
    }
    #endregion

    /// <summary>
    ///     Determines whether the specified object is equal to the current object.
    /// </summary>
    public override bool Equals(object obj) => Equals(obj as VersionRange);

    /// <summary>
    ///     Determines whether the specified object is equal to the current object.
    /// </summary>
    public bool Equals(IVersionRange other) => Equals(other as VersionRange);

    /// <summary>
    ///     Determines whether the specified object is equal to the current object.
    /// </summary>
    public bool Equals(VersionRange other)
    {
        if (other is null)
        {
            return false;
        }

        // Bounds are compared by Version value. A null bound equals only another null bound.
        return object.ReferenceEquals(this, other)
               || (object.Equals(MinVersion, other.MinVersion) &&
                   object.Equals(MaxVersion, other.MaxVersion) &&
                   IncludeMinVersion.Equals(other.IncludeMinVersion) &&
                   IncludeMaxVersion.Equals(other.IncludeMaxVersion));
    }

    /// <summary>
    /// Uses the same four fields as Equals, so equal ranges hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(MinVersion, MaxVersion, IncludeMinVersion, IncludeMaxVersion);

    public static bool operator ==(VersionRange left, VersionRange right) => object.Equals(left, right);

    public static bool operator !=(VersionRange left, VersionRange right) => !object.Equals(left, right);

    /// <summary>
    ///     Returns a value indicating whether the given version lies within the defined range.
    /// </summary>
    /// <param name="version">Version to be checked.</param>
    /// <returns>Value indicating whether <see paramref="version" /> is active in the value range.</returns>
    public bool IsInRange(Version version)
    {
        // When neither bound is set, the range is invalid and no version is reported as inside it.
        bool isMinInRange = false;

        if (MinVersion != null)
        {
            if (MinVersion < version || (IncludeMinVersion && MinVersion == version))
            {
                isMinInRange = true;
            }
            else
            {
                return false;
            }
        }

        if (MaxVersion != null)
        {
            // The minimum has already passed at this point, so the maximum decides the result.
            isMinInRange = version < MaxVersion || (IncludeMaxVersion && MaxVersion == version);
        }

        return isMinInRange;
    }

    /// <summary>
    ///     Returns a value indicating whether the given version lies within the defined range.
    /// </summary>
    /// <param name="versionRange">Version to be checked.</param>
    /// <returns>Value indicating whether <see paramref="versionRange" /> is active in the value range.</returns>
    public bool IsInRange(IVersionRange versionRange)
    {
        if (versionRange is null)
        {
            return false;
        }

        // A missing minimum acts as an inclusive 0.0.
        Version leftVersionMin = MinVersion ?? new(0, 0);
        bool leftIncludeMin = MinVersion == null || IncludeMinVersion;
        Version rightVersionMin = versionRange.MinVersion ?? new(0, 0);
        bool rightIncludeMin = versionRange.MinVersion == null || versionRange.IncludeMinVersion;

        // A missing maximum acts as the minimum itself when both ends are inclusive. Otherwise it
        // acts as an open upper end at int.MaxValue.0, counted as inclusive.
        Version leftVersionMax = MaxVersion ?? (MinVersion != null && IncludeMinVersion && IncludeMaxVersion ? leftVersionMin : new(int.MaxValue, 0));
        bool leftIncludeMax = MaxVersion == null || IncludeMaxVersion;
        Version rightVersionMax = versionRange.MaxVersion ?? (versionRange.MinVersion != null && versionRange.IncludeMinVersion && versionRange.IncludeMaxVersion ? rightVersionMin : new(int.MaxValue, 0));
        bool rightIncludeMax = versionRange.MaxVersion == null || versionRange.IncludeMaxVersion;

        // The ranges overlap when each minimum lies below the other's maximum. Touching endpoints
        // count only if both sides include them. For example, [1.0,2.0) and [2.0,3.0) do not
        // overlap, but [1.0,2.0] and [2.0,3.0) do.
        return
            (
                leftVersionMin < rightVersionMax ||
                (rightIncludeMax && leftIncludeMin && leftVersionMin == rightVersionMax)
            ) &&
            (
                rightVersionMin < leftVersionMax ||
                (leftIncludeMax && rightIncludeMin && rightVersionMin == leftVersionMax)
            );
    }

    /// <summary>
    /// Without a bracket the text is a minimum only, so "1.2" means ≥ 1.2 with no upper bound.
    /// </summary>
    private (Version Min, Version Max, bool IncludeMin, bool IncludeMax) GetIncludeMin(string range)
    {
        var values = ((Version)null, (Version)null, false, false);

        if (range.StartsWith('('))
        {
            // ( => Exclusive min version.
            GetMin(range[1..], ref values);
        }
        else if (range.StartsWith('['))
        {
            // [ => Inclusive min version.
            values.Item3 = true;
            GetMin(range[1..], ref values);
        }
        else
        {
            // No bracket, we consider it a minimum version only.
            values.Item1 = VersionNumber(range, ref values);
            values.Item3 = true;
        }

        return values;
    }

    /// <summary>
    /// Reads the minimum up to ',' or ']'. A ']' before any comma denotes an exact version such as
    /// "[1.2]". A ')' before a comma is rejected, so "(1.2)" is invalid.
    /// </summary>
    private void GetMin(string range, ref (Version, Version, bool, bool) values)
    {
        var min = new System.Text.StringBuilder();
        for (int i = 0; i < range.Length; i++)
        {
            char c = range[i];

            switch (c)
            {
                case ',':
                    values.Item1 = VersionNumber(min.ToString(), ref values);

                    // An empty minimum is accepted only after '('. "(,2.0]" is accepted, while
                    // "[,2.0]" is rejected.
                    if (values.Item1 == null && (values.Item3 || !string.IsNullOrWhiteSpace(min.ToString())))
                    {
                        ResetValues(ref values);
                        _Logger.LogError("Min was not present in '{range}'", range);
                        return;
                    }

                    GetMax(range[(i + 1)..], ref values);
                    // GetMax has consumed the rest of the text, so the loop ends here.
                    i = range.Length - 1;
                    continue;
                case ']':
                    if (!values.Item3)
                    {
                        ResetValues(ref values);
                        _Logger.LogError("Min value should be included but was not in '{range}'", range);
                        return;
                    }

                    values.Item1 = VersionNumber(min.ToString(), ref values);
                    values.Item2 = values.Item1;
                    min.Clear();
                    values.Item4 = true;

                    // Nothing may follow the ']' of an exact version.
                    if (i != range.Length - 1)
                    {
                        ResetValues(ref values);
                        _Logger.LogError("Invalid character '{c}' at position {index} in '{range'}", c, i, range);
                        return;
                    }

                    continue;
                case ')':
                    ResetValues(ref values);
                    _Logger.LogError("Invalid character '{c}' at position {index} in '{range}'", c, i, range);
                    return;
                default:
                    min.Append(c);
                    break;
            }
        }
    }

    private void GetMax(string range, ref (Version, Version, bool, bool) values)
    {
        var max = new System.Text.StringBuilder();
        int i;
        for (i = 0; i < range.Length; i++)
        {
            char c = range[i];

            // "[1.0,]" and "[1.0,,2.0]" are rejected here. "[1.0,)" passes and leaves the maximum
            // unset.
            if (i == 0 && (c == ',' || c == ']'))
            {
                ResetValues(ref values);
                _Logger.LogError("Invalid character '{c}' at position {index} in '{range}'", c, i, range);
                return;
            }

            if (c == ']')
            {
                values.Item2 = VersionNumber(max.ToString(), ref values);
                max.Clear();
                values.Item4 = true;
                break;
            }

            if (c == ')')
            {
                values.Item2 = VersionNumber(max.ToString(), ref values);
                max.Clear();
                values.Item4 = false;
                break;
            }

            if (c == ',')
            {
                ResetValues(ref values);
                _Logger.LogError("Invalid character '{c}' at position {index} in '{range}'", c, i, range);
                return;
            }

            max.Append(c);
        }

        // After a break, i points at the closing bracket, which must be the last character. If no
        // bracket was found, i equals the length, so "[1.0,2.0" is rejected too.
        if (i != range.Length - 1)
        {
            ResetValues(ref values);
            _Logger.LogError("Range '{range}' contains unexpected characters at position {index}", range, i);
        }
    }

    /// <summary>
    /// Empty text returns null without resetting, leaving the decision to the caller. Unparsable
    /// text resets all values.
    /// </summary>
    private Version VersionNumber(string range, ref (Version, Version, bool, bool) values)
    {
        if (string.IsNullOrWhiteSpace(range))
        {
            _Logger.LogWarning("Empty version range definitions are not allowed");
            return null;
        }

        // Parsing real versions - like 1.2 or 1.2.3, 1.2.3.4 - are fine and are gladly accepted as they fall into the syntax of NuGet versions.
        if (Version.TryParse(range, out Version version))
        {
            return version;
        }

        // A single number is accepted with a warning and interpreted as major version with minor version 0.
        if (int.TryParse(range, System.Globalization.CultureInfo.InvariantCulture, out int major))
        {
            _Logger.LogWarning("Version range definition consisted only of a single number {range}, assuming version to be {number}.0", range, major);
            return new(major, 0);
        }

        ResetValues(ref values);
        _Logger.LogError("Invalid range definition '{range}', cannot be parsed to valid version information", range);
        return null;
    }

    /// <summary>
    /// Clearing both bounds makes IsValid false.
    /// </summary>
    private static void ResetValues(ref (Version, Version, bool, bool) values)
    {
        values.Item1 = null;
        values.Item2 = null;
        values.Item4 = false;
        values.Item3 = false;
    }
}
