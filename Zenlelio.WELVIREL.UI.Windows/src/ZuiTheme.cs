/*
 * Describes fonts that convert to and from a comma-separated Name=Value string, and a theme that
 * supplies fixed text styles, icon sizes and lazily built WPF resource dictionaries.
 * UIFontDefinition holds six font values with defaults, and its nested converter parses text onto
 * a fresh default instance and writes instances back in the same shape. ZuiTheme maps each
 * EFontSetting to one of eleven static font definitions, passes that map and an icon-size table to
 * a Settings object, and builds each dictionary on first read, merging packs only when their
 * assemblies sit in the application base directory.
 */
namespace Zenlelio.WELVIREL.UI.Windows;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.Enumerations;
using Enumerations;
using Helpers;

/// <summary>
/// The attribute lets TypeDescriptor users such as the XAML parser turn attribute text like
/// "FontSize=12, FontWeight=Bold" into an instance through the nested converter, without a custom
/// markup extension.
/// </summary>
[TypeConverter(typeof(UIFontDefinition.UIFontDefinitionConverter))]
public class UIFontDefinition
    : IFontDefinition,
      IEquatable<IFontDefinition>
{
    #region Nested Types

    /// <summary>
    /// Converts in both directions with one text shape: pairs of a property name and a value,
    /// separated by commas. FromString reads that shape and ToString writes it, so text produced by
    /// ToString parses back to an equal definition for the standard weights, styles and stretches
    /// and any finite size.
    /// </summary>
    private class UIFontDefinitionConverter
        : TypeConverter
    {
        #region Private Fields

        /// <summary>
        /// Each match is one Name=Value pair: group 2 is the name, which cannot hold commas, '=' or
        /// whitespace, and group 3 is the value, which runs up to the next comma. For
        /// "FontFamily=Segoe UI, FontSize=14" the matches are FontFamily with "Segoe UI" and
        /// FontSize with "14". Because the value stops only at a comma, a value may contain spaces
        /// and '='.
        /// </summary>
        private static readonly Regex _Re = new Regex(@"(([^,=\s]+)\s*=\s*([^,]+))+", RegexOptions.Compiled);

        #endregion

        #region ~Methods

        /// <summary>
        /// Only strings are parsed here; every other source type is left to the base converter's
        /// answer.
        /// </summary>
        public override bool CanConvertFrom(
            ITypeDescriptorContext context,
            Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Reports true whenever there is no context or the context has no instance, whatever the
        /// destination type is.
        /// </summary>
        public override bool CanConvertTo(
            ITypeDescriptorContext context,
            Type destinationType)
        {
            return context == null || context.Instance == null;
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value)
        {
            // A non-string value becomes null here, so it takes the same fallback as an empty or
            // blank string.
            var str = value as string;
            if (string.IsNullOrWhiteSpace(str))
            {
                // Blank or non-string input goes to the base converter instead of producing a
                // default instance, so an empty attribute does not silently become the default
                // font.
                return base.ConvertFrom(context, culture, value);
            }

            return FromString(str);
        }

        /// <summary>
        /// When value is a UIFontDefinition the pair string is returned whatever destinationType
        /// was asked for; only other values, including null, reach the base converter.
        /// </summary>
        public override object ConvertTo(
            ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture,
            object value,
            Type destinationType)
        {
            var fd = value as UIFontDefinition;
            return ToString(fd) ??
                   base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion

        #region ~~

        /// <summary>
        /// Starts from a default instance, so any property the text does not name keeps its default
        /// (Segoe UI, 14, Regular, Normal, Normal, Normal casing). Names are matched
        /// case-insensitively, and a later pair with the same name overwrites an earlier one. A
        /// value that cannot be read leaves the property as it was rather than failing the whole
        /// conversion.
        /// </summary>
        private static UIFontDefinition FromString(string str)
        {
            var ret = new UIFontDefinition();

            // Pairs are applied in the order they appear in the text, which is what lets a
            // repeated name win with its last value.
            _Re.Matches(str)
               .Where(match => match.Groups.Count == 4)
               .ToList()
               .ForEach(
                   match =>
                   {
                       var name = match.Groups[2].Value.Trim();
                       // The value group keeps any spaces that come before the next comma, so both
                       // parts are trimmed before the name is compared and the value is used.
                       var value = match.Groups[3].Value.Trim();

                       if (string.Equals(name, nameof(UIFontDefinition.FontFamily), StringComparison.InvariantCultureIgnoreCase))
                       {
                           // The FontFamily constructor throws on text it cannot accept, such as a
                           // value that is empty after trimming; the exception is swallowed so the
                           // family stays at its previous value and the remaining pairs are still
                           // applied.
                           try
                           {
                               ret.FontFamily = new FontFamily(value);
                           }
                           catch
                           {
                           }
                       }
                       else if (string.Equals(name, nameof(UIFontDefinition.FontSize), StringComparison.InvariantCultureIgnoreCase))
                       {
                           // The number is parsed with the invariant culture, which is also the
                           // culture ToString writes it with. NaN and infinity are rejected, so
                           // FontSize always stays finite after parsing.
                           if (double.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out var res) &&
                               !double.IsNaN(res) &&
                               !double.IsInfinity(res))
                           {
                               ret.FontSize = res;
                           }
                       }
                       else if (string.Equals(name, nameof(UIFontDefinition.FontWeight), StringComparison.InvariantCultureIgnoreCase))
                       {
                           // Only the FontWeights member names listed here are recognized,
                           // case-insensitively; any other text, including a bare number such as
                           // "350", leaves the weight unchanged. Synonym pairs such as Normal and
                           // Regular, or SemiBold and DemiBold, map to the same WPF weight.
                           if (string.Equals(value, nameof(FontWeights.Normal), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Normal;
                           }

                           if (string.Equals(value, nameof(FontWeights.Regular), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Regular;
                           }

                           if (string.Equals(value, nameof(FontWeights.SemiBold), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.SemiBold;
                           }

                           if (string.Equals(value, nameof(FontWeights.Bold), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Bold;
                           }

                           if (string.Equals(value, nameof(FontWeights.Thin), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Thin;
                           }

                           if (string.Equals(value, nameof(FontWeights.ExtraLight), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.ExtraLight;
                           }

                           if (string.Equals(value, nameof(FontWeights.UltraLight), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.UltraLight;
                           }

                           if (string.Equals(value, nameof(FontWeights.Light), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Light;
                           }

                           if (string.Equals(value, nameof(FontWeights.Medium), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Medium;
                           }

                           if (string.Equals(value, nameof(FontWeights.DemiBold), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.DemiBold;
                           }

                           if (string.Equals(value, nameof(FontWeights.ExtraBold), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.ExtraBold;
                           }

                           if (string.Equals(value, nameof(FontWeights.UltraBold), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.UltraBold;
                           }

                           if (string.Equals(value, nameof(FontWeights.Black), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Black;
                           }

                           if (string.Equals(value, nameof(FontWeights.Heavy), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.Heavy;
                           }

                           if (string.Equals(value, nameof(FontWeights.ExtraBlack), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.ExtraBlack;
                           }

                           if (string.Equals(value, nameof(FontWeights.UltraBlack), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontWeight = FontWeights.UltraBlack;
                           }
                       }
                       else if (string.Equals(name, nameof(UIFontDefinition.FontStyle), StringComparison.InvariantCultureIgnoreCase))
                       {
                           // Accepts only Normal, Italic or Oblique, in any letter case; anything
                           // else keeps the current style.
                           if (string.Equals(value, nameof(FontStyles.Normal), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStyle = FontStyles.Normal;
                           }

                           if (string.Equals(value, nameof(FontStyles.Italic), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStyle = FontStyles.Italic;
                           }

                           if (string.Equals(value, nameof(FontStyles.Oblique), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStyle = FontStyles.Oblique;
                           }
                       }
                       else if (string.Equals(name, nameof(UIFontDefinition.FontStretch), StringComparison.InvariantCultureIgnoreCase))
                       {
                           // The stretch names are compared case-insensitively against the
                           // FontStretches members, where Normal and Medium denote the same
                           // stretch. Unrecognized text keeps the current stretch.
                           if (string.Equals(value, nameof(FontStretches.Normal), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.Normal;
                           }

                           if (string.Equals(value, nameof(FontStretches.Condensed), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.Condensed;
                           }

                           if (string.Equals(value, nameof(FontStretches.UltraCondensed), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.UltraCondensed;
                           }

                           if (string.Equals(value, nameof(FontStretches.ExtraCondensed), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.ExtraCondensed;
                           }

                           if (string.Equals(value, nameof(FontStretches.SemiCondensed), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.SemiCondensed;
                           }

                           if (string.Equals(value, nameof(FontStretches.Medium), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.Medium;
                           }

                           if (string.Equals(value, nameof(FontStretches.SemiExpanded), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.SemiExpanded;
                           }

                           if (string.Equals(value, nameof(FontStretches.Expanded), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.Expanded;
                           }

                           if (string.Equals(value, nameof(FontStretches.Medium), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.Medium;
                           }

                           if (string.Equals(value, nameof(FontStretches.ExtraExpanded), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.ExtraExpanded;
                           }

                           if (string.Equals(value, nameof(FontStretches.UltraExpanded), StringComparison.InvariantCultureIgnoreCase))
                           {
                               ret.FontStretch = FontStretches.UltraExpanded;
                           }
                       }
                       else
                       {
                           // Every name other than the four handled above lands here, not just
                           // FontCasing. For example "FontCasing=upper" sets CharacterCasing.Upper
                           // because the parse ignores case, and a value that is not a casing name
                           // leaves FontCasing unchanged.
                           if (Enum.TryParse<CharacterCasing>(value, true, out var result))
                           {
                               ret.FontCasing = result;
                           }
                       }
                   });

            // The result is always a new instance, even when no pair matched, in which case it
            // equals a default-constructed definition.
            return ret;
        }

        /// <summary>
        /// Null maps to null so that ConvertTo can fall back to the base converter with the ??
        /// operator.
        /// </summary>
        private static string ToString(UIFontDefinition fd)
        {
            if (fd == null)
            {
                return null;
            }

            // The family is written only when set, and the size only when finite, matching what
            // FromString will accept back. The size uses "G" with the invariant culture, so 14.0
            // is written as "14" and 10.5 as "10.5", never with a comma that the pair regex would
            // split on. Weight, style, stretch and casing are always written, in that order.
            return (fd.FontFamily != null ? $"{nameof(UIFontDefinition.FontFamily)}={fd.FontFamily}, " : string.Empty) +
                   (!double.IsNaN(fd.FontSize) &&
                    !double.IsInfinity(fd.FontSize) ? $"{nameof(UIFontDefinition.FontSize)}={fd.FontSize.ToString("G", System.Globalization.CultureInfo.InvariantCulture)}, " : string.Empty) +
                   $"{nameof(UIFontDefinition.FontWeight)}={fd.FontWeight}, {nameof(UIFontDefinition.FontStyle)}={fd.FontStyle}, {nameof(UIFontDefinition.FontStretch)}={fd.FontStretch}, {nameof(UIFontDefinition.FontCasing)}={fd.FontCasing}";
        }

        #endregion
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The defaults (Segoe UI, 14, Regular, Normal, Normal) are what FromString starts from and
    /// what a parsed string falls back to for every property it omits.
    /// </summary>
    public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");
    public double FontSize { get; set; } = 14.0;
    public FontWeight FontWeight { get; set; } = FontWeights.Regular;
    public FontStyle FontStyle { get; set; } = FontStyles.Normal;
    public FontStretch FontStretch { get; set; } = FontStretches.Normal;

    #endregion

    #region Construction

    public UIFontDefinition()
    { }

    /// <summary>
    /// Copies all six values from any IFontDefinition, so src must not be null. The FontFamily,
    /// FontWeight, FontStyle and FontStretch values are taken over as they are, not re-created.
    /// </summary>
    public UIFontDefinition(IFontDefinition src)
    {
        this.FontFamily = src.FontFamily;
        this.FontSize = src.FontSize;
        this.FontWeight = src.FontWeight;
        this.FontStyle = src.FontStyle;
        this.FontStretch = src.FontStretch;
        this.FontCasing = src.FontCasing;
    }

    #endregion

    #region Properties

    /// <summary>
    /// WPF's FontWeights has no member between Light (300) and Normal (400), so this supplies the
    /// OpenType weight 350 used by the theme's H1 to H3 styles.
    /// </summary>
    public static FontWeight SemiLight { get; } = FontWeight.FromOpenTypeWeight(350);

    /// <summary>
    /// Not given an initializer, so it starts at the first CharacterCasing value, Normal.
    /// </summary>
    public CharacterCasing FontCasing { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Compares the cheap value fields first and the font family last. Two definitions match only
    /// if weight, style, stretch, casing and size all agree and the families are the same object or
    /// carry the same localized names.
    /// </summary>
    public bool Equals(IFontDefinition other)
    {
        if (other == null)
        {
            return false;
        }

        if (!this.FontWeight.Equals(other.FontWeight))
        {
            return false;
        }

        if (!this.FontStyle.Equals(other.FontStyle))
        {
            return false;
        }

        if (!this.FontStretch.Equals(other.FontStretch))
        {
            return false;
        }

        if (this.FontCasing != other.FontCasing)
        {
            return false;
        }

        // Sizes go through DoubleFloatHelpers.Equals rather than the == operator.
        if (!DoubleFloatHelpers.Equals(this.FontSize, other.FontSize))
        {
            return false;
        }

        // Two distinct FontFamily objects still count as equal when their FamilyNames hold the
        // same language and name pairs. Both sides are sorted by IETF language tag first, so the
        // order in which each collection lists its languages does not matter.
        if (this.FontFamily != other.FontFamily)
        {
            var familyNamesA = this.FontFamily.FamilyNames.OrderBy(pair => pair.Key.IetfLanguageTag, StringComparer.Ordinal);
            var familyNamesB = other.FontFamily.FamilyNames.OrderBy(pair => pair.Key.IetfLanguageTag, StringComparer.Ordinal);

            if (!familyNamesA.SequenceEqual(familyNamesB))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Any object that is not an IFontDefinition, including null, becomes null here and so compares
    /// unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        return this.Equals(obj as IFontDefinition);
    }

    /// <summary>
    /// A constant hash keeps hashing consistent with Equals, which can treat different family
    /// objects and sizes compared through the helper as equal. As a result, every definition shares
    /// one hash value.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }

    #endregion
}

/// <summary>
/// Represents the Zui theme.
/// </summary>
public sealed class ZuiTheme
    : ITheme,
      IEquatable<ITheme>
{
    #region Fields

    /// <summary>
    /// Maps each text style to one of the static definitions below. Although those fields are
    /// declared later, all static initializers run before any instance field initializer, so every
    /// entry is already built when this map is created. Every ZuiTheme instance refers to the same
    /// eleven definition objects.
    /// </summary>
    private readonly IReadOnlyDictionary<EFontSetting, IFontDefinition> _Fonts = new Dictionary<EFontSetting, IFontDefinition>
    {
        { EFontSetting.H0, _H0 },
        { EFontSetting.H1, _H1 },
        { EFontSetting.H2, _H2 },
        { EFontSetting.H3, _H3 },
        { EFontSetting.H4, _H4 },
        { EFontSetting.Subtitle1, _Subtitle1 },
        { EFontSetting.Subtitle2, _Subtitle2 },
        { EFontSetting.Body1, _Body1 },
        { EFontSetting.Caption, _Caption },
        { EFontSetting.Label1, _Label1 },
        { EFontSetting.Label2, _Label2 }
    };

    /// <summary>
    /// The size of each icon setting is the edge length in its enum name; for example Size24x24
    /// maps to 24.0. The table is wrapped in a ReadOnlyDictionary before it is handed to Settings.
    /// </summary>
    private readonly IReadOnlyDictionary<EUIIconSizes, double> _IconSizes = new System.Collections.ObjectModel.ReadOnlyDictionary<EUIIconSizes, double>(
        new Dictionary<EUIIconSizes, double>
        {
            { EUIIconSizes.Size12x12, 12.0 },
            { EUIIconSizes.Size16x16, 16.0 },
            { EUIIconSizes.Size24x24, 24.0 },
            { EUIIconSizes.Size32x32, 32.0 },
            { EUIIconSizes.Size48x48, 48.0 }
        });

    /// <summary>
    /// Each of these fields caches the result of the matching property below, so that each object
    /// is built at most once per theme instance.
    /// </summary>
    private System.Uri _Public;
    private ResourceDictionary _Colors;
    private ResourceDictionary _Effects;
    private ResourceDictionary _Icons;
    private ResourceDictionary _LayerAppearances;
    private ResourceDictionary _LayerSpacings;
    private ResourceDictionary _Charts;
    private IUISettings _Settings;

    #endregion

    #region Public Properties

    /// <summary>
    /// Built on first read from the font map and the icon-size table, then cached for later reads.
    /// </summary>
    public IUISettings Settings
    {
        get
        {
            return this._Settings ??= new Settings(this._Fonts, this._IconSizes);
        }
    }

    public string MatCapsBasePath => "Zenlelio.WELVIREL.UI.Windows.Internal.Themes.Zui.MatCaps";
    public string CursorsBasePath => "Zenlelio.WELVIREL.UI.Windows.Internal.Themes.Zui.Cursors";

    /// <summary>
    /// Created on first read and then returned as the same instance on every later read;
    /// InternalEffects follows the same pattern.
    /// </summary>
    public ResourceDictionary InternalColors
    {
        get
        {
            return this._Colors ??= new Zenlelio.WELVIREL.UI.Windows.Zui.RDColors();
        }
    }

    public ResourceDictionary InternalEffects
    {
        get
        {
            return this._Effects ??= new Zenlelio.WELVIREL.UI.Windows.Zui.RDEffects();
        }
    }

    /// <summary>
    /// Builds the icon dictionary once. Each icon pack is merged only when both its
    /// platform-neutral assembly and its Windows assembly exist in the application base directory;
    /// these file checks run only on this first build, so an assembly that appears later is not
    /// picked up by this theme instance.
    /// </summary>
    public ResourceDictionary InternalIcon
    {
        get
        {
            if (this._Icons == null)
            {
                this._Icons = new Zenlelio.WELVIREL.UI.Windows.Zui.RDInternalIcons();
                if (this._Icons != null)
                {
                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.BaseIcons.dll") &&
                        System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.Windows.BaseIcons.dll"))
                    {
                        // Merge order matters: WPF searches merged dictionaries from the last
                        // added to the first, so for a key defined in several packs, ZuiIcons wins
                        // over MetrologyIcons, which wins over BaseIcons.
                        this._Icons.MergedDictionaries.Add(new SharedResourceDictionary
                                                           {
                                                               Source = new System.Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows.BaseIcons;component/Icons.xaml")
                                                           });
                    }

                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.MetrologyIcons.dll") &&
                        System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.Windows.MetrologyIcons.dll"))
                    {
                        this._Icons.MergedDictionaries.Add(new SharedResourceDictionary
                                                           {
                                                               Source = new System.Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows.MetrologyIcons;component/Icons.xaml")
                                                           });
                    }

                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.ZuiIcons.dll") &&
                        System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.Windows.ZuiIcons.dll"))
                    {
                        this._Icons.MergedDictionaries.Add(new SharedResourceDictionary
                                                           {
                                                               Source = new System.Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows.ZuiIcons;component/Icons.xaml")
                                                           });
                    }

                    // Called only on the first build, after every available pack has been merged.
                    UIIconBase.ResetIcons();
                }
            }

            return this._Icons ?? new ResourceDictionary();
        }
    }

    /// <summary>
    /// Merges the layer appearances from the Charts assembly only if its file is present when this
    /// dictionary is first built; InternalLayerSpacings follows the same pattern.
    /// </summary>
    public ResourceDictionary InternalLayerAppearances
    {
        get
        {
            if (this._LayerAppearances == null)
            {
                this._LayerAppearances = new Zenlelio.WELVIREL.UI.Windows.Zui.RDLayerAppearances();
                if (this._LayerAppearances != null &&
                    System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.Windows.Charts.dll"))
                {
                    this._LayerAppearances.MergedDictionaries.Add(new SharedResourceDictionary
                                                                  {
                                                                      Source = new System.Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows.Charts;component/Internal/Themes/Zui/LayerAppearances.xaml")
                                                                  });
                }
            }

            return this._LayerAppearances ?? new ResourceDictionary();
        }
    }

    public ResourceDictionary InternalLayerSpacings
    {
        get
        {
            if (this._LayerSpacings == null)
            {
                this._LayerSpacings = new Zenlelio.WELVIREL.UI.Windows.Zui.RDLayerSpacings();
                if (this._LayerSpacings != null &&
                    System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.Windows.Charts.dll"))
                {
                    this._LayerSpacings.MergedDictionaries.Add(new SharedResourceDictionary
                                                               {
                                                                   Source = new System.Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows.Charts;component/Internal/Themes/Zui/LayerSpacings.xaml")
                                                               });
                }
            }

            return this._LayerSpacings ?? new ResourceDictionary();
        }
    }

    /// <summary>
    /// Unlike the other dictionaries, nothing is cached while the Charts assembly file is missing.
    /// Each read then checks for the file again and returns a new empty ResourceDictionary, so
    /// callers get a different object on every read until the file exists.
    /// </summary>
    public ResourceDictionary Charts
    {
        get
        {
            if (this._Charts == null)
            {
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Zenlelio.WELVIREL.UI.Windows.Charts.dll"))
                {
                    this._Charts = new SharedResourceDictionary
                                   {
                                       Source = new System.Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows.Charts;component/Public/Themes/Zui/Public.xaml")
                                   };
                }
            }

            return this._Charts ?? new ResourceDictionary();
        }
    }

    #region ~

    /// <summary>
    /// Only the pack URI of the theme's public XAML is returned and cached, not a loaded
    /// dictionary, so loading is left to the caller.
    /// </summary>
    public System.Uri Public
    {
        get
        {
            return this._Public ??= new System.Uri("pack://application:,,,/Zenlelio.WELVIREL.UI.Windows;component/Public/Themes/Zui/Public.xaml");
        }
    }

    #endregion

    #endregion

    #region Static ~

    /// <summary>
    /// The type ramp runs from 48 down to 10 units, all in Segoe UI with normal style and stretch.
    /// Headings use lighter weights, and subtitles and labels use heavier ones.
    /// </summary>
    private static readonly IFontDefinition _H0 = new UIFontDefinition
                                                  {
                                                      FontFamily = new FontFamily("Segoe UI"),
                                                      FontSize = 48,
                                                      FontWeight = FontWeights.Light,
                                                      FontStyle = FontStyles.Normal,
                                                      FontStretch = FontStretches.Normal,
                                                      FontCasing = CharacterCasing.Normal
                                                  };

    /// <summary>
    /// H1 to H3 share the 350 weight from UIFontDefinition.SemiLight and differ only in size: 32,
    /// 24 and 20.
    /// </summary>
    private static readonly IFontDefinition _H1 = new UIFontDefinition
                                                  {
                                                      FontFamily = new FontFamily("Segoe UI"),
                                                      FontSize = 32,
                                                      FontWeight = UIFontDefinition.SemiLight,
                                                      FontStyle = FontStyles.Normal,
                                                      FontStretch = FontStretches.Normal,
                                                      FontCasing = CharacterCasing.Normal
                                                  };

    private static readonly IFontDefinition _H2 = new UIFontDefinition
                                                  {
                                                      FontFamily = new FontFamily("Segoe UI"),
                                                      FontSize = 24,
                                                      FontWeight = UIFontDefinition.SemiLight,
                                                      FontStyle = FontStyles.Normal,
                                                      FontStretch = FontStretches.Normal,
                                                      FontCasing = CharacterCasing.Normal
                                                  };

    private static readonly IFontDefinition _H3 = new UIFontDefinition
                                                  {
                                                      FontFamily = new FontFamily("Segoe UI"),
                                                      FontSize = 20,
                                                      FontWeight = UIFontDefinition.SemiLight,
                                                      FontStyle = FontStyles.Normal,
                                                      FontStretch = FontStretches.Normal,
                                                      FontCasing = CharacterCasing.Normal
                                                  };

    /// <summary>
    /// H4 uses the regular weight at 16, which sits between the headings and the 14-unit body text.
    /// </summary>
    private static readonly IFontDefinition _H4 = new UIFontDefinition
                                                  {
                                                      FontFamily = new FontFamily("Segoe UI"),
                                                      FontSize = 16,
                                                      FontWeight = FontWeights.Normal,
                                                      FontStyle = FontStyles.Normal,
                                                      FontStretch = FontStretches.Normal,
                                                      FontCasing = CharacterCasing.Normal
                                                  };

    /// <summary>
    /// Subtitle1 uses the same size as Body1 (14) and is set apart only by its SemiBold weight.
    /// </summary>
    private static readonly IFontDefinition _Subtitle1 = new UIFontDefinition
                                                         {
                                                             FontFamily = new FontFamily("Segoe UI"),
                                                             FontSize = 14,
                                                             FontWeight = FontWeights.SemiBold,
                                                             FontStyle = FontStyles.Normal,
                                                             FontStretch = FontStretches.Normal,
                                                             FontCasing = CharacterCasing.Normal
                                                         };

    private static readonly IFontDefinition _Subtitle2 = new UIFontDefinition
                                                         {
                                                             FontFamily = new FontFamily("Segoe UI"),
                                                             FontSize = 12,
                                                             FontWeight = FontWeights.Bold,
                                                             FontStyle = FontStyles.Normal,
                                                             FontStretch = FontStretches.Normal,
                                                             FontCasing = CharacterCasing.Normal
                                                         };

    private static readonly IFontDefinition _Body1 = new UIFontDefinition
                                                     {
                                                         FontFamily = new FontFamily("Segoe UI"),
                                                         FontSize = 14,
                                                         FontWeight = FontWeights.Regular,
                                                         FontStyle = FontStyles.Normal,
                                                         FontStretch = FontStretches.Normal,
                                                         FontCasing = CharacterCasing.Normal
                                                     };

    private static readonly IFontDefinition _Caption = new UIFontDefinition
                                                       {
                                                           FontFamily = new FontFamily("Segoe UI"),
                                                           FontSize = 12,
                                                           FontWeight = FontWeights.Regular,
                                                           FontStyle = FontStyles.Normal,
                                                           FontStretch = FontStretches.Normal,
                                                           FontCasing = CharacterCasing.Normal
                                                       };

    private static readonly IFontDefinition _Label1 = new UIFontDefinition
                                                      {
                                                          FontFamily = new FontFamily("Segoe UI"),
                                                          FontSize = 12,
                                                          FontWeight = FontWeights.SemiBold,
                                                          FontStyle = FontStyles.Normal,
                                                          FontStretch = FontStretches.Normal,
                                                          FontCasing = CharacterCasing.Normal
                                                      };

    /// <summary>
    /// Label2 is the smallest style and the only one with Upper casing, so text shown with it is
    /// rendered in capitals.
    /// </summary>
    private static readonly IFontDefinition _Label2 = new UIFontDefinition
                                                      {
                                                          FontFamily = new FontFamily("Segoe UI"),
                                                          FontSize = 10,
                                                          FontWeight = FontWeights.Bold,
                                                          FontStyle = FontStyles.Normal,
                                                          FontStretch = FontStretches.Normal,
                                                          FontCasing = CharacterCasing.Upper
                                                      };

    #endregion

    #region Equals

    /// <summary>
    /// Equality depends only on the type: any two ZuiTheme instances are equal, whatever their
    /// cached dictionaries or settings hold, and null is never equal.
    /// </summary>
    public bool Equals(ITheme other)
    {
        return other is ZuiTheme;
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as ITheme);
    }

    /// <summary>
    /// Because every ZuiTheme equals every other, one constant hash stays consistent with Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }

    #endregion
}
