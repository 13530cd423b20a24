/*
 * XAML element that combines several child bindings under one resource manager key.
 * ContentProperty sends nested elements to Bindings, and the public properties forward to members
 * declared by UILocalizationMultiBindingBase.
 */
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>A single localization binding element for multiple icons and strings.</summary>
    [ContentProperty(nameof(Bindings))]
    public sealed class UILocalizationMultiBinding : UILocalizationMultiBindingBase
    {
        public UILocalizationMultiBinding() { }

        /// <summary>
        /// Chains to the parameterless constructor before setting the key.
        /// </summary>
        public UILocalizationMultiBinding(string resourceManagerKey) : this() => ResourceManagerKey = resourceManagerKey;

        /// <summary>
        /// Matches the constructor's parameter name so XAML can use the positional constructor
        /// form.
        /// </summary>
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
