/*
 * Serves six shadow Effect objects from the application's effect resources, looked up by
 * EUIEffects key. Each property fetches its effect on first read and keeps it in its backing
 * field, and nothing in this class resets them, so later reads return the same object. GetAsEffect
 * maps an enum value to the matching property, and FindEffect does the checked lookup that all six
 * use.
 */
using System;
using System.Windows.Media.Effects;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Exposes the defined and static <see cref="Effect">effects</see>.
    /// </summary>
    public static class UIEffects
    {
        private static Effect _ShadowDialogLight;
        private static Effect _ShadowContextLight;
        private static Effect _ShadowTooltipLight;
        private static Effect _ShadowDialogDark;
        private static Effect _ShadowContextDark;
        private static Effect _ShadowTooltipDark;

        /// <summary>
        /// Extension method; a value with no case here throws an ArgumentException whose message is
        /// the parameter name.
        /// </summary>
        public static Effect GetAsEffect(this EUIEffects effect)
        {
            switch (effect)
            {
                case EUIEffects.ShadowDialogLight:
                    return ShadowDialogLight;
                case EUIEffects.ShadowContextLight:
                    return ShadowContextLight;
                case EUIEffects.ShadowTooltipLight:
                    return ShadowTooltipLight;
                case EUIEffects.ShadowDialogDark:
                    return ShadowDialogDark;
                case EUIEffects.ShadowContextDark:
                    return ShadowContextDark;
                case EUIEffects.ShadowTooltipDark:
                    return ShadowTooltipDark;
                default:
                    throw new ArgumentException(nameof(effect));
            }
        }

        private static Effect FindEffect(EUIEffects effect)
        {
            // Checking Contains first gives a message naming the missing key instead of a bare
            // lookup failure.
            if (!ApplicationResources.Instance.Effects.Contains(effect))
            {
                throw new ArgumentException("Can not find resources associated with EUIEffects." + effect +
                                            " key.");
            }

            object item = ApplicationResources.Instance.Effects[effect];
            // A resource that exists but is not an Effect is rejected here rather than returned as
            // null.
            if (!(item is Effect res))
            {
                throw new Exception("Wrong resource type accessed by given key.");
            }

            return res;
        }

        /// <summary>
        /// A null field means not yet fetched; FindEffect throws instead of returning null, so
        /// after one successful read the field stays set.
        /// </summary>
        public static Effect ShadowDialogLight =>
            _ShadowDialogLight ?? (_ShadowDialogLight = FindEffect(EUIEffects.ShadowDialogLight));

        public static Effect ShadowContextLight =>
            _ShadowContextLight ?? (_ShadowContextLight = FindEffect(EUIEffects.ShadowContextLight));

        public static Effect ShadowTooltipLight =>
            _ShadowTooltipLight ?? (_ShadowTooltipLight = FindEffect(EUIEffects.ShadowTooltipLight));

        public static Effect ShadowDialogDark =>
            _ShadowDialogDark ?? (_ShadowDialogDark = FindEffect(EUIEffects.ShadowDialogDark));

        public static Effect ShadowContextDark =>
            _ShadowContextDark ?? (_ShadowContextDark = FindEffect(EUIEffects.ShadowContextDark));

        public static Effect ShadowTooltipDark =>
            _ShadowTooltipDark ?? (_ShadowTooltipDark = FindEffect(EUIEffects.ShadowTooltipDark));
    }
}
