/*
 * Checks the localization data types and the version-range parser. The first class formats
 * resource texts with arguments and checks that chosen Texts entries hold exactly the format items
 * their callers fill. It also covers equality and ordering of the data objects. The second class
 * feeds range strings to VersionRange and checks containment, overlap, rejection of malformed text
 * and the text forms produced.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging.Abstractions;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Resources;
using Xunit;

namespace Suite.Tests.Common;

public class LocalizationDataTests
{
    [Fact]
    public void ResourcesTextIsFormattedWithItsArguments()
    {
        // The three string arguments fill the resource text's format items under the culture
        // passed to GetLocalizedAndFormatted.
        ISerializableLocalizationData data = new ResourcesSerializableLocalizationData(LocalizationKey.SecurityUpdatesAvailableNotificationContent,
            new StringSerializableLocalizationData("Tool"), new StringSerializableLocalizationData("2"), new StringSerializableLocalizationData("2.1"));

        // Invariant culture makes the expected text the same on any machine; here the third
        // argument appears before the first two.
        Assert.Equal("Security update 2.1 is available for Tool 2.", data.GetLocalizedAndFormatted(CultureInfo.InvariantCulture));
        // A key without a text in the resource shows its own name.
        Assert.Equal(nameof(LocalizationKey.About_Header), new ResourcesLocalizationData(LocalizationKey.About_Header).GetLocalizedAndFormatted());
    }

    [Fact]
    public void TextsReadDirectlyHaveTheFormatItemsTheirCallersPass()
    {
        // The splash screen, the add-on parser and the updater format these with one argument.
        string[] withOneItem = [nameof(Texts.About_Copyright), nameof(Texts.About_Version_WithNumber), nameof(Texts.AddOnParse_File_DeserializeFailed),
            nameof(Texts.AddOnParse_File_NotFound), nameof(Texts.AddOnParse_File_OpenFailed), nameof(Texts.AddOnParse_File_ReadFailed),
            nameof(Texts.AddOnParse_File_ValidationFailed), nameof(Texts.SuiteUpdater_ErrorMessage_CouldNotCloseSuite), nameof(Texts.SuiteUpdater_ErrorMessage_CouldNotRestartSuite)];
        // These entries must contain no format item at all, so they can be shown as they are
        // without formatting.
        string[] withoutItems = [nameof(Texts.About_NoApiVersion), nameof(Texts.ApplicationExecuteError_Description), nameof(Texts.ApplicationExecuteError_Title),
            nameof(Texts.ApplicationName), nameof(Texts.Common_Button_Ok), nameof(Texts.ConnectedQualityUrlConnectionRule_CertificateError_Message),
            nameof(Texts.ConnectedQualityUrlConnectionRule_Error_Header), nameof(Texts.ConnectedQualityUrlConnectionRule_InvalidUrlError_Message),
            nameof(Texts.ConnectedQualityUrlConnectionRule_NotReachableError_Message), nameof(Texts.ConnectedQualityUrlConnectionRule_OfflineError_Message),
            nameof(Texts.ConnectedQualityUrlConnectionRule_UnknownError_Message), nameof(Texts.NotNullRule_Error_Header), nameof(Texts.NotNullRule_Error_Message),
            nameof(Texts.Notification_Installation_RebootRequired_Text), nameof(Texts.SplashScreen_Message_CheckLicenseTickets), nameof(Texts.StringNotEmptyRule_Error_Header),
            nameof(Texts.StringNotEmptyRule_Error_Message), nameof(Texts.SuiteUpdater_ErrorMessage_TooManySuiteInstances), nameof(Texts.SuiteUpdater_ErrorMessage_UpdateFailed),
            nameof(Texts.SuiteUpdater_Header_UpdateSuccess), nameof(Texts.SuiteUpdater_Message_ClosingApp), nameof(Texts.SuiteUpdater_Message_ErrorTitle),
            nameof(Texts.SuiteUpdater_Message_InitializingUpdate), nameof(Texts.SuiteUpdater_Message_InstallingUpdate), nameof(Texts.SuiteUpdater_Message_UpdateSuccess),
            nameof(Texts.UriValidationRule_UriParseError_Header), nameof(Texts.UriValidationRule_UriParseError_Message), nameof(Texts.UrlValidationRule_UrlParseError_Header),
            nameof(Texts.UrlValidationRule_UrlParseError_Message), nameof(Texts.UrlValidationRule_UrlTrailingSlashError_Message), nameof(Texts.ValidationActionRule_Error_Header),
            nameof(Texts.ValidationActionRule_Error_Message)];

        // Each name comes from nameof, so renaming a property breaks the build rather than this
        // loop.
        foreach (var name in withOneItem.Concat(withoutItems))
        {
            // Static property, so the target passed to GetValue is null; the cast expects every
            // listed entry to be a string.
            var text = (string)typeof(Texts).GetProperty(name)!.GetValue(null);
            // The name is the failure message, so a failing run shows which entry is blank.
            Assert.False(string.IsNullOrWhiteSpace(text), name);
            // The regex finds items such as "{0}" or "{12}", and Distinct folds repeats. A
            // one-item text that uses {0} twice still passes, but one with {1} fails.
            Assert.Equal(withOneItem.Contains(name) ? new[] { "{0}" } : [], Regex.Matches(text, @"\{\d+\}").Select(item => item.Value).Distinct());
        }
    }

    [Fact]
    public void SerializableDataEqualityFollowsKeyAndArgumentOrder()
    {
        var a = new StringSerializableLocalizationData("a");
        var b = new StringSerializableLocalizationData("b");

        // Two objects built from the same key and the same argument instances compare equal.
        Assert.Equal(new ResourcesSerializableLocalizationData(LocalizationKey.About_Header, a, b), new ResourcesSerializableLocalizationData(LocalizationKey.About_Header, a, b));
        // Swapping the arguments breaks equality, so arguments are compared in order and not as a
        // set.
        Assert.NotEqual(new ResourcesSerializableLocalizationData(LocalizationKey.About_Header, a, b), new ResourcesSerializableLocalizationData(LocalizationKey.About_Header, b, a));
        // The key string is the enum member's name.
        Assert.Equal("About_Header", ((IResourcesLocalizationData)new ResourcesSerializableLocalizationData(LocalizationKey.About_Header)).TextFormatKeyStr);
    }

    [Fact]
    public void PlaceholderBeyondTheArgumentsThrows()
    {
        // With one argument only {0} can be filled; index 1 is out of range, so formatting throws
        // rather than leaving the placeholder in place.
        Assert.Throws<FormatException>(() => new StringSerializableLocalizationData("{1}", "x").GetLocalizedAndFormatted());
    }

    [Fact]
    public void OrderedDataComparesByOrderAndNullIsNeverLessOrGreater()
    {
        var first = new OrderedLocalizationData(1, LocalizationKey.About_Header);
        var second = new OrderedLocalizationData(2, LocalizationKey.About_Header);

        // Order numbers 1 and 2 decide the result: 1 < 2 holds, and so do 2 >= 1 and inequality.
        Assert.True(first < second && second >= first && first != second);
        // Each comparison with a single null side is false, in either direction.
        Assert.False(first < null || null < first || first >= null);
        // The cast picks the OrderedLocalizationData operator; with both sides null, <= is true.
        Assert.True((OrderedLocalizationData)null <= null);
    }
}

public class VersionRangeTests
{
    /// <summary>
    /// The null logger factory drops anything the parser logs about bad input.
    /// </summary>
    private static VersionRange Range(string text) => new(text, NullLoggerFactory.Instance);

    /// <summary>
    /// A square bracket includes its end and a parenthesis excludes it, while an empty side is
    /// unbounded. A bare "1.5" means 1.5 and above, so 9.0 is inside, and "[1.5]" is exactly 1.5,
    /// so 1.6 is outside.
    /// </summary>
    [Theory]
    [InlineData("[1.0,2.0)", "1.0", true)]
    [InlineData("[1.0,2.0)", "2.0", false)]
    [InlineData("(1.0,2.0]", "1.0", false)]
    [InlineData("(,2.0]", "2.0", true)]
    [InlineData("1.5", "9.0", true)]
    [InlineData("[1.5]", "1.6", false)]
    public void VersionIsInRange(string range, string version, bool expected)
    {
        Assert.Equal(expected, Range(range).IsInRange(Version.Parse(version)));
    }

    /// <summary>
    /// The ranges share only 2.0. The first case excludes it on the left, so there is no overlap;
    /// the second includes it on both sides, so they overlap.
    /// </summary>
    [Theory]
    [InlineData("[1.0,2.0)", "[2.0,3.0)", false)]
    [InlineData("[1.0,2.0]", "[2.0,3.0)", true)]
    public void RangesOverlapOnlyOnIncludedEnds(string left, string right, bool expected)
    {
        Assert.Equal(expected, Range(left).IsInRange(Range(right)));
    }

    /// <summary>
    /// The malformed cases are a square bracket on an open end, a single version in parentheses and
    /// a non-numeric bound.
    /// </summary>
    [Theory]
    [InlineData("[,2.0]")]
    [InlineData("[1.0,]")]
    [InlineData("(1.0)")]
    [InlineData("[a,2.0]")]
    public void MalformedRangeIsInvalidAndContainsNothing(string range)
    {
        Assert.False(Range(range).IsValid);
        // An invalid range contains nothing, not even a version that looks inside its bounds.
        Assert.False(Range(range).IsInRange(new Version(1, 0)));
    }

    [Fact]
    public void TextFormsFollowTheDocumentedRules()
    {
        // Spaces are ignored, and two open ends give a range equal to the predefined entire range.
        Assert.Equal(VersionRange.EntireVersionsRange, Range("( , )"));
        // ToString gives a readable form with ≥ and < signs, while ToVersionString below gives
        // bracket notation.
        Assert.Equal("≥ 1.0 & < 2.0", Range("[1.0, 2.0)").ToString());
        // A bare version is written back as a closed lower bound with an open upper end.
        Assert.Equal("[1.0,)", Range("1.0").ToVersionString());
        Assert.Equal("All versions", VersionRange.EntireVersionsRange.ToString());
    }
}
