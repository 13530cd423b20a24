/*
 * Base class for icons identified by Reference, which is an enum value or another object, with
 * lookup and caching done by a shared enum helper. The static constructor seeds the helper with
 * the NoType icon, and NoType is the fallback for every Parse and Create. Subclasses supply
 * rendering through GetBrush, GetVisual and GetBitmapSource. The GetDefault and SaveAs overloads
 * first resolve a pixel size from the active theme, then resolve layer brushes from an appearance
 * (UIIconAppearance.Default when none is given) before calling them. Equality and hashing depend
 * only on Reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>UI icon reference <see cref="EUIIconsInternal"/> based.</summary>
    [TypeConverter(typeof(UIIconConverter))]
    public abstract class UIIconBase : IEquatable<UIIconBase>, IUIObjectReferenceInt
    {
        /// <summary>
        /// Shared by all icon instances; maps enum values to created icons, and Dispose removes
        /// entries from it.
        /// </summary>
        private static readonly UIEnumReferenceHelper<UIIconBase> _EnumHelper = new();
        /// <summary>
        /// Filled on the first read of NoType and kept afterwards.
        /// </summary>
        private static UIIconBase? _NoType = null;

        /// <summary>
        /// Cached result of the assembly scan in Parse(string).
        /// </summary>
        private static Type? _EuiIconsType = null;

        /// <summary>
        /// Runs before any static member is used, so the helper already holds the NoType entry when
        /// NoType or Parse first calls it.
        /// </summary>
        static UIIconBase()
        {
            _EnumHelper.Reset(new Dictionary<Enum, UIIconBase> { { EUIIconsInternal.NoType, UIIcon.CreateNoTypeIconObject() } });
        }

        /// <summary>
        /// An enum-based icon is removed from the shared helper. Afterwards Reference is null, so
        /// the icon hashes to 0 and equals any other icon whose Reference is null.
        /// </summary>
        public virtual void Dispose()
        {
            if (Reference is Enum e)
                _EnumHelper.Remove(e);
            Reference = null;
        }

        /// <summary>Implicit reference to the icon. Enum value or <see cref="Geometry"/> object as string.</summary>
        public object? Reference { get; private set; }

        /// <summary>
        /// Explicit interface setter; since Reference has a private setter, this is the only way
        /// outside code can assign it.
        /// </summary>
        object? IUIObjectReferenceInt.Reference
        {
            get => Reference;
            set => Reference = value;
        }

        /// <summary>
        /// Passes null as the fallback because NoType is itself the fallback for every other
        /// lookup.
        /// </summary>
        public static UIIconBase NoType => _NoType ?? (_NoType = _EnumHelper.Create(EUIIconsInternal.NoType, null, ApplicationResources.Instance.Icons)!);

        public abstract Brush? GetBrush(Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = default);

        public abstract Visual? GetVisual(Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = default);

        public abstract BitmapSource? GetBitmapSource(Size size, IReadOnlyDictionary<EUIIconLayers, Brush>? layers, EUIColorScheme colorScheme = default);

        public abstract IReadOnlyList<Size> IdealSizes { get; }

        /// <summary>
        /// GetBitmapSource runs before the stream is checked, and a null bitmap or stream returns
        /// false. The stream is flushed but not closed, so the caller keeps ownership.
        /// </summary>
        public virtual bool SaveAsPng(Stream stream, Size size, IReadOnlyDictionary<EUIIconLayers, Brush>? layers)
        {
            var bitmapSource = GetBitmapSource(size, layers);
            if (bitmapSource == null || stream == null)
                return false;
            // One frame at the requested size; PNG holds no other sizes.
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(stream);
            stream.Flush();
            return true;
        }

        /// <summary>
        /// Returns false unless a subclass overrides it, so callers must check the result.
        /// </summary>
        public virtual bool SaveAsSvg(Stream stream, Size size, IReadOnlyDictionary<EUIIconLayers, Brush>? layers) => false;

        /// <summary>
        /// Uses the Default state of UIIconAppearance.Default for the scheme.
        /// </summary>
        public Brush? GetDefaultBrush(EUIIconSizes iconSize, int customWidth, int customHeight, EUIColorScheme scheme = default) => GetBrush(GetDefaultSize(iconSize, customWidth, customHeight), GetLayers(scheme));

        public Visual? GetDefaultVisual(EUIIconSizes iconSize, int customWidth, int customHeight, EUIColorScheme scheme = default) => GetVisual(GetDefaultSize(iconSize, customWidth, customHeight), GetLayers(scheme));

        public BitmapSource? GetDefaultBitmapSource(EUIIconSizes iconSize, int customWidth, int customHeight, EUIColorScheme scheme = default) => GetBitmapSource(GetDefaultSize(iconSize, customWidth, customHeight), GetLayers(scheme));

        /// <summary>
        /// A null appearance falls back to UIIconAppearance.Default inside GetLayers, so only the
        /// state and scheme must be meaningful.
        /// </summary>
        public bool SaveAsPng(Stream stream, EUIIconSizes iconSize, int customWidth, int customHeight, EUIColorScheme scheme, UIIconAppearanceBase? appearance, UIIconAppearanceBase.EUIIconLayerStates state)
        {
            var size = GetDefaultSize(iconSize, customWidth, customHeight);
            var layers = GetLayers(scheme, appearance, state);
            return SaveAsPng(stream, size, layers);
        }

        public bool SaveAsSvg(Stream stream, EUIIconSizes iconSize, int customWidth, int customHeight, EUIColorScheme scheme, UIIconAppearanceBase? appearance, UIIconAppearanceBase.EUIIconLayerStates state)
        {
            var size = GetDefaultSize(iconSize, customWidth, customHeight);
            var layers = GetLayers(scheme, appearance, state);
            return SaveAsSvg(stream, size, layers);
        }

        /// <summary>
        /// The static object.Equals returns true when both sides are null or the same instance.
        /// Otherwise it calls a.Equals(b), which routes through Equals(object) to the virtual
        /// Equals(UIIconBase).
        /// </summary>
        public static bool operator ==(UIIconBase? a, UIIconBase? b) => Equals(a, b);

        public static bool operator !=(UIIconBase? a, UIIconBase? b) => !Equals(a, b);

        /// <summary>
        /// Equal References make equal icons, whatever their subclasses.
        /// </summary>
        public virtual bool Equals(UIIconBase? other) => other is not null && Equals(Reference, other.Reference);

        public override bool Equals(object? obj) => Equals(obj as UIIconBase);

        /// <summary>
        /// Matches Equals: icons with equal References hash alike, and a null Reference hashes to
        /// 0.
        /// </summary>
        public override int GetHashCode() => Reference?.GetHashCode() ?? 0;

        public override string ToString() => Reference?.ToString() ?? string.Empty;

        /// <summary>
        /// The context argument is not forwarded to the private Parse overload.
        /// </summary>
        public static UIIconBase? Parse(string text, ITypeDescriptorContext? context = null)
        {
            // The icon enum is found by its full name in any loaded assembly. If none defines it,
            // the field stays null and the scan repeats on the next call.
            if (_EuiIconsType is null)
            {
                _EuiIconsType = AppDomain.CurrentDomain
                    .GetAssemblies()
                    .Select(assembly => assembly.GetType("Zenlelio.WELVIREL.UI.Enumerations.EUIIcons"))
                    .FirstOrDefault(type => type is not null);
            }
            // Text is tried against the public icon enum and the internal one, with NoType as the
            // fallback.
            return Parse(new Type[] { _EuiIconsType!, typeof(EUIIconsInternal) }, text, context);
        }

        public static UIIconBase Parse<TEnum>(string text) => _EnumHelper.Parse<TEnum>(text, NoType, ApplicationResources.Instance.Icons);

        public static UIIconBase Create(Enum e) => _EnumHelper.Create(e, NoType, ApplicationResources.Instance.Icons);

        /// <summary>
        /// Hands null to the helper's Reset, unlike the static constructor, which seeds it with the
        /// NoType entry; the cached _NoType field is left as it is.
        /// </summary>
        internal static void ResetIcons() => _EnumHelper.Reset(null);

        /// <summary>
        /// Example: Custom with 24 and 16 gives 24×16, and the custom values are ignored for any
        /// other size. A non-custom size s from the theme gives a square s×s.
        /// </summary>
        private static Size GetDefaultSize(EUIIconSizes iconSize, int customWidth, int customHeight)
        {
            if (iconSize == EUIIconSizes.Custom)
                return new Size(customWidth, customHeight);
            // Read from the active theme on each call, so a theme change affects later sizes.
            var size = ApplicationResources.Instance.ActiveTheme.Settings[iconSize];
            return new Size(size, size);
        }

        /// <summary>
        /// Only Background and Foreground1 to Foreground3 are filled; renderers receive no other
        /// layers.
        /// </summary>
        private static IReadOnlyDictionary<EUIIconLayers, Brush> GetLayers(EUIColorScheme scheme, UIIconAppearanceBase? appearance = null, UIIconAppearanceBase.EUIIconLayerStates state = UIIconAppearanceBase.EUIIconLayerStates.Default)
        {
            // The parameter is replaced locally; the caller's value is not touched.
            if (appearance == null)
                appearance = UIIconAppearance.Default;
            return new ReadOnlyDictionary<EUIIconLayers, Brush>(new Dictionary<EUIIconLayers, Brush>
            {
                { EUIIconLayers.Background, appearance[scheme, EUIIconLayers.Background, state] },
                { EUIIconLayers.Foreground1, appearance[scheme, EUIIconLayers.Foreground1, state] },
                { EUIIconLayers.Foreground2, appearance[scheme, EUIIconLayers.Foreground2, state] },
                { EUIIconLayers.Foreground3, appearance[scheme, EUIIconLayers.Foreground3, state] }
            });
        }

        private static UIIconBase? Parse(Type[] enums, string text, ITypeDescriptorContext? context) => _EnumHelper.Parse(enums, text, NoType, ApplicationResources.Instance.Icons);

        private sealed class UIIconConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

            public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType) => context == null || context.Instance == null;

            public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
            {
                // Blank text gives null instead of an exception, unlike the appearance converter.
                if (value is not string text || string.IsNullOrWhiteSpace(text))
                    return null;
                // Only leading spaces are trimmed. Text starting with a brace is left to the base
                // converter instead of being parsed as an enum name.
                if (text.TrimStart(' ').StartsWith("{", StringComparison.Ordinal))
                    return base.ConvertFrom(context, culture, value);
                return Parse(text, context);
            }

            /// <summary>
            /// Ignores the destination type and yields the Reference text, or an empty string for
            /// null.
            /// </summary>
            public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType) => value?.ToString() ?? string.Empty;
        }
    }
}
