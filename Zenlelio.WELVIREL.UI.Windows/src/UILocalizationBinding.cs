/*
 * XAML element for a single localization lookup: each public property forwards to a protected
 * member that UILocalizationBindingBase declares.
 */
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>A multi localization binding element for mixed icons and strings.</summary>
    public sealed class UILocalizationBinding : UILocalizationBindingBase<object?>
    {
        public UILocalizationBinding() { }

        public UILocalizationBinding(object? resourceKey, string? resourceManagerKey)
        {
            ResourceKey = resourceKey;
            ResourceManagerKey = resourceManagerKey;
        }

        /// <summary>
        /// ConstructorArgument ties this property to the constructor parameter, so XAML can write
        /// the element in positional constructor form.
        /// </summary>
        [ConstructorArgument("resourceKey")]
        public object? ResourceKey
        {
            get => ResourceKeyInt;
            set => ResourceKeyInt = value;
        }
        /// <summary>
        /// The storage the base class reads, reached through the public ResourceKey.
        /// </summary>
        protected override object? ResourceKeyInt { get; set; } = null;

        [ConstructorArgument("resourceManagerKey")]
        public string? ResourceManagerKey
        {
            get => ResourceManagerKeyInt;
            set => ResourceManagerKeyInt = value;
        }

        protected override string? ResourceManagerKeyInt { get; set; } = null;

        public bool ForceUpperCase
        {
            get => ForceUpperCaseInt;
            set => ForceUpperCaseInt = value;
        }

        protected override bool ForceUpperCaseInt { get; set; }
    }
}
