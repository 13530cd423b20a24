using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// UI culture-dependent localization data.
    /// </summary>
    public abstract class UILocalizationData
            : IUILocalizationData, IEquatable<UILocalizationData>
    {
        /// <summary>
        /// Gets the culture-dependent localization data.
        /// </summary>
        /// <param name="culture">
        /// Optional culture identifier for which the localization result shall be returned.
        /// </param>
        /// <returns>
        /// A tuple instance containing the culture-dependent localization data. The tuple contains 
        /// a format string, which can be used to format localized text output and a sequence of 
        /// values that are used to concrete the vairable parts of a full title string when 
        /// combined  with the format string. When combined, one obtains a fully localized and 
        /// formatted version of this data instance.
        /// </returns>
        [NotNull]
        public abstract Tuple<string, IReadOnlyList<object>> GetLocalized(
                                [CanBeNull] CultureInfo culture = null);

        /// <summary>
        /// Gets the culture-dependent localization data.
        /// </summary>
        /// <param name="culture">
        /// Optional culture identifier for which the localization result shall be returned.
        /// </param>
        /// <returns>
        /// A localized and formatted variant of this data instance as a plain string data type.
        /// </returns>
        [NotNull]
        public abstract string GetLocalizedAndFormatted([CanBeNull] CultureInfo culture = null);

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="other">
        /// A localization data instance to compare this instance with.
        /// </param>
        /// <returns>
        /// True if this and the other instance are in fact equal; false otherwise.
        /// </returns>
        public abstract bool Equals(UILocalizationData other);

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="obj">
        /// An object to compare this instance with.
        /// </param>
        /// <returns>
        /// True if the specified object is a localization data instance which is equal to this one;
        /// false otherwise.
        /// </returns>
        public override bool Equals(object obj) => Equals(obj as UILocalizationData);

        /// <summary>
        /// Gets a hash code for this localization data.
        /// </summary>
        /// <returns>
        /// An integer hash code that is equal for two instances of the same data value.
        /// </returns>
        public override int GetHashCode() => 0;

        /// <summary>
        /// Determines whether two localization data instances are equal.
        /// </summary>
        /// <param name="left">The left side of the equality operator.</param>
        /// <param name="right">The right side of the equality operator.</param>
        /// <returns>
        /// True if the specigfied instances are treated as equal; false otherwise.
        /// </returns>
        public static bool operator ==(
                [CanBeNull] UILocalizationData left,
                [CanBeNull] UILocalizationData right) => Equals(left, right);

        /// <summary>
        /// Determines whether two localization data instances are not equal.
        /// </summary>
        /// <param name="left">The left side of the not-equal operator.</param>
        /// <param name="right">The right side of the not-equal operator.</param>
        /// <returns>
        /// True if the specigfied instances are treated as not equal; false otherwise.
        /// </returns>
        public static bool operator !=(
                [CanBeNull] UILocalizationData left,
                [CanBeNull] UILocalizationData right) => !Equals(left, right);
    }

    /// <summary>
    /// UI culture-dependent localization data based on UI resources.
    /// </summary>
    /// <typeparam name="TKey">Type of the resource identifier key.</typeparam>
    public abstract class UIResourcesLocalizationData<TKey>
            : UILocalizationData, IEquatable<UIResourcesLocalizationData<TKey>>
    {

        #region Fields
        /// <summary>
        /// A sequence of methods taking a culture and returning dynamic text format arguments.
        /// </summary>
        private readonly Func<CultureInfo, object>[] _TextFormatArgsProviders; 
        #endregion

        #region Properties
        /// <summary>
        /// This is the resource key passed to UILocalization.Localize; its ToString() is the name
        /// that gets looked up.
        /// </summary>
        public TKey TextFormatKey { get; }

        /// <summary>
        /// The providers run again on every read, always with CurrentUICulture. A null provider or
        /// a null result becomes an empty string.
        /// </summary>
        [NotNull]
        public IReadOnlyList<object> TextFormatArgs => _TextFormatArgsProviders
                        .Select(func => func?.Invoke(CultureInfo.CurrentUICulture) ?? String.Empty)
                        .ToArray();

        /// <summary>
        /// Derived types choose which registered resource manager resolves TextFormatKey.
        /// </summary>
        protected abstract string ResourceManagerKeyInt { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the culture-dependent localization data.
        /// </summary>
        /// <param name="culture">
        /// Optional culture identifier for which the localization result shall be returned.
        /// </param>
        /// <returns>
        /// A tuple instance containing the culture-dependent localization data. The tuple contains 
        /// a format string, which can be used to format localized text output and a sequence of 
        /// values that are used to concrete the vairable parts of a full title string when 
        /// combined  with the format string. When combined, one obtains a fully localized and 
        /// formatted version of this data instance.
        /// </returns>
        public override Tuple<string, IReadOnlyList<object>> GetLocalized(CultureInfo culture = null)
        {
            // A null culture is left out, so Localize falls back to CurrentUICulture.
            string textFormat = culture != null 
                ? UILocalization.Localize(TextFormatKey, ResourceManagerKeyInt, culture)
                : UILocalization.Localize(TextFormatKey, ResourceManagerKeyInt);

            // Argument providers get the same culture that the format string is localized with.
            object[] textFormatArgs = culture != null
                ? _TextFormatArgsProviders
                    .Select(func => func?.Invoke(culture) ?? String.Empty)
                    .ToArray()
                : _TextFormatArgsProviders
                    .Select(func => func?.Invoke(CultureInfo.CurrentUICulture) ?? String.Empty)
                    .ToArray();

            return new Tuple<string, IReadOnlyList<object>>(textFormat, textFormatArgs);
        }

        /// <summary>
        /// Gets the culture-dependent localization data.
        /// </summary>
        /// <param name="culture">
        /// Optional culture identifier for which the localization result shall be returned.
        /// </param>
        /// <returns>
        /// A localized and formatted variant of this data instance as a plain string data type.
        /// </returns>
        public override string GetLocalizedAndFormatted(CultureInfo culture = null)
        {
            // The arguments are computed before the call, so Localize formats them into the
            // localized text in a single pass.
            object[] textFormatArgs = culture != null
                ? _TextFormatArgsProviders
                    .Select(func => func?.Invoke(culture) ?? String.Empty)
                    .ToArray()
                : _TextFormatArgsProviders
                    .Select(func => func?.Invoke(CultureInfo.CurrentUICulture) ?? String.Empty)
                    .ToArray();

            return culture != null 
                    ? UILocalization.Localize(TextFormatKey, ResourceManagerKeyInt, culture, textFormatArgs)
                    : UILocalization.Localize(TextFormatKey, ResourceManagerKeyInt, null, textFormatArgs);
        }

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="other">
        /// A localization data instance to compare this instance with.
        /// </param>
        /// <returns>
        /// True if this and the other instance are in fact equal; false otherwise.
        /// </returns>
        public bool Equals(UIResourcesLocalizationData<TKey> other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // The arguments are compared by invoking the providers now with CurrentUICulture, so
            // equality can change over time. ResourceManagerKeyInt is not compared.
            return Equals(TextFormatKey, other.TextFormatKey) &&
                   TextFormatArgs.SequenceEqual(other.TextFormatArgs);
        }

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="other">
        /// A localization data instance to compare this instance with.
        /// </param>
        /// <returns>
        /// True if this and the other instance are in fact equal; false otherwise.
        /// </returns>
        public override bool Equals(UILocalizationData other) =>
            Equals(other as UIResourcesLocalizationData<TKey>);

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="obj">
        /// An object to compare this instance with.
        /// </param>
        /// <returns>
        /// True if the specified object is a localization data instance which is equal to this one;
        /// false otherwise.
        /// </returns>
        public override bool Equals(object obj) => Equals(obj as UIResourcesLocalizationData<TKey>);

        /// <summary>
        /// Gets a hash code for this localization data.
        /// </summary>
        /// <returns>
        /// An integer hash code that is equal for two instances of the same data value.
        /// </returns>
        public override int GetHashCode() => TextFormatKey.GetHashCode();

        /// <summary>
        /// Determines whether two localization data instances are equal.
        /// </summary>
        /// <param name="left">The left side of the equality operator.</param>
        /// <param name="right">The right side of the equality operator.</param>
        /// <returns>
        /// True if the specigfied instances are treated as equal; false otherwise.
        /// </returns>
        public static bool operator ==(UIResourcesLocalizationData<TKey> left,
                                       UIResourcesLocalizationData<TKey> right) =>
            Equals(left, right);

        /// <summary>
        /// Determines whether two localization data instances are not equal.
        /// </summary>
        /// <param name="left">The left side of the not-equal operator.</param>
        /// <param name="right">The right side of the not-equal operator.</param>
        /// <returns>
        /// True if the specigfied instances are treated as not equal; false otherwise.
        /// </returns>
        public static bool operator !=(UIResourcesLocalizationData<TKey> left, 
                                       UIResourcesLocalizationData<TKey> right) => 
            !Equals(left, right);
        #endregion

        #region Construction
        /// <summary>
        /// Providers are stored as given, without a copy; the array must not be null but may be
        /// empty.
        /// </summary>
        public UIResourcesLocalizationData(
                TKey textFormatKey, 
                params Func<CultureInfo,object>[] textFormatArgsProviders)
        {
            TextFormatKey = textFormatKey;
            _TextFormatArgsProviders = textFormatArgsProviders 
                ?? throw new ArgumentNullException(nameof(textFormatArgsProviders));
        } 
        #endregion
    }

    /// <summary>
    /// UI culture-dependent localization data based on runtime-calculated strings.
    /// </summary>
    public class UIStringLocalizationData 
            : UILocalizationData, IEquatable<UIStringLocalizationData>
    {
        #region Fields
        /// <summary>
        /// A sequence of methods taking no arguments and returning dynamic text format arguments.
        /// </summary>
        private readonly Func<object>[] _TextFormatArgsProviders; 
        #endregion

        #region Properties
        /// <summary>
        /// The text is used as the format string as it is, with no resource lookup.
        /// </summary>
        [NotNull]
        public string TextFormat { get; }

        /// <summary>
        /// The providers are invoked again on every read; null results become empty strings.
        /// </summary>
        [NotNull]
        public IReadOnlyList<object> TextFormatArgs => _TextFormatArgsProviders
                        .Select(func => func?.Invoke() ?? String.Empty)
                        .ToArray();
        #endregion

        #region Methods
        /// <summary>
        /// Gets the culture-dependent localization data.
        /// </summary>
        /// <param name="culture">
        /// Optional culture identifier for which the localization result shall be returned.
        /// </param>
        /// <returns>
        /// A tuple instance containing the culture-dependent localization data. The tuple contains 
        /// a format string, which can be used to format localized text output and a sequence of 
        /// values that are used to concrete the vairable parts of a full title string when 
        /// combined  with the format string. When combined, one obtains a fully localized and 
        /// formatted version of this data instance.
        /// </returns>
        public override Tuple<string, IReadOnlyList<object>> GetLocalized(CultureInfo culture = null)
        {
            // The culture is ignored; this text is not localized.
            return new Tuple<string, IReadOnlyList<object>>(TextFormat, TextFormatArgs);
        }

        /// <summary>
        /// Gets the culture-dependent localization data.
        /// </summary>
        /// <param name="culture">
        /// Optional culture identifier for which the localization result shall be returned.
        /// </param>
        /// <returns>
        /// A localized and formatted variant of this data instance as a plain string data type.
        /// </returns>
        public override string GetLocalizedAndFormatted(CultureInfo culture = null)
        {
            // The text is formatted with the current culture. Braces that are not placeholders in
            // a text with no arguments still make String.Format throw.
            return String.Format(TextFormat, TextFormatArgs.ToArray());
        }

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="other">
        /// A localization data instance to compare this instance with.
        /// </param>
        /// <returns>
        /// True if this and the other instance are in fact equal; false otherwise.
        /// </returns>
        public bool Equals(UIStringLocalizationData other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(TextFormat, other.TextFormat) &&
                   TextFormatArgs.SequenceEqual(other.TextFormatArgs);
        }

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="other">
        /// A localization data instance to compare this instance with.
        /// </param>
        /// <returns>
        /// True if this and the other instance are in fact equal; false otherwise.
        /// </returns>
        public override bool Equals(UILocalizationData other) => 
                    Equals(other as UIStringLocalizationData);

        /// <summary>
        /// Determines whether this localization data instance is equal to another.
        /// </summary>
        /// <param name="obj">
        /// An object to compare this instance with.
        /// </param>
        /// <returns>
        /// True if the specified object is a localization data instance which is equal to this one;
        /// false otherwise.
        /// </returns>
        public override bool Equals(object obj) => Equals(obj as UIStringLocalizationData);

        /// <summary>
        /// Gets a hash code for this localization data.
        /// </summary>
        /// <returns>
        /// An integer hash code that is equal for two instances of the same data value.
        /// </returns>
        public override int GetHashCode() => 0; 

        /// <summary>
        /// Determines whether two localization data instances are equal.
        /// </summary>
        /// <param name="left">The left side of the equality operator.</param>
        /// <param name="right">The right side of the equality operator.</param>
        /// <returns>
        /// True if the specigfied instances are treated as equal; false otherwise.
        /// </returns>
        public static bool operator ==(UIStringLocalizationData left, 
                                       UIStringLocalizationData right) =>
            Equals(left, right);

        /// <summary>
        /// Determines whether two localization data instances are not equal.
        /// </summary>
        /// <param name="left">The left side of the not-equal operator.</param>
        /// <param name="right">The right side of the not-equal operator.</param>
        /// <returns>
        /// True if the specigfied instances are treated as not equal; false otherwise.
        /// </returns>
        public static bool operator !=(UIStringLocalizationData left, 
                                       UIStringLocalizationData right) => 
            !Equals(left, right);
        #endregion

        #region Construction
        /// <summary>
        /// The text still goes through String.Format, so literal braces must be doubled.
        /// </summary>
        public UIStringLocalizationData(string text) : this(text, Array.Empty<Func<object>>()) { }

        public UIStringLocalizationData(string textFormat, 
                                        params Func<object>[] textFormatArgsProviders)
        {
            TextFormat = textFormat 
                ?? throw new ArgumentNullException(nameof(textFormat));
            _TextFormatArgsProviders = textFormatArgsProviders 
                ?? throw new ArgumentNullException(nameof(textFormatArgsProviders));
        } 
        #endregion
    }
}
