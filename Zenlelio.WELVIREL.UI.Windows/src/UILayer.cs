#region using

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Represents a layer binding.
    /// </summary>
    public sealed class UILayer : Binding
    {
        /// <summary>
        /// The layer.
        /// </summary>
        public UILayer()
            : this(default)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating the state.
        /// </summary>
        public EUILayerState State { get; set; } = EUILayerState.Enabled;

        /// <summary>
        /// The layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public UILayer(Enum layer)
        {
            Layer = layer;
            base.Converter = ApplicationResources.LayerConverter;
            base.ConverterParameter = this;
            base.Path = new PropertyPath(ApplicationResources.ColorSchemeProperty);
            RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            base.Mode = BindingMode.OneWay;
        }

#pragma warning disable SA1201

        // ReSharper disable UnusedMember.Local
#pragma warning disable IDE0051

        private bool ShouldSerializePath()
        {
            return false;
        }

        private bool ShouldSerializeSource()
        {
            return false;
        }

        private bool ShouldSerializeValidationRules()
        {
            return false;
        }

        private bool ShouldSerializeFallbackValue()
        {
            return false;
        }

        private bool ShouldSerializeTargetNullValue()
        {
            return false;
        }

#pragma warning restore IDE0051

        // ReSharper restore UnusedMember.Local
#pragma warning restore SA1201

        /// <summary>
        /// Gets or sets the layer.
        /// </summary>
        [ConstructorArgument("layer")]
        [DefaultValue(default(Enum))]
        public Enum Layer { get; set; }

        /// <summary>
        /// Gets or sets the layout area.
        /// </summary>
        public EUILayoutAreaType Area { get; set; }

        /// <summary>
        /// Gets or sets a value indicating when to be in layer state as color in state disabled.
        /// </summary>
        public bool IsLayerStateAsColor { get; set; }

        /// <summary>
        /// Gets the light brush.
        /// </summary>
        public UIBrushDefinition LightBrush
        {
            set
            {
                LightBrushInt = value;
            }
        }

        /// <summary>
        /// Gets the dark brush.
        /// </summary>
        public UIBrushDefinition DarkBrush
        {
            set
            {
                DarkBrushInt = value;
            }
        }

        /// <summary>
        /// Gets the light effect.
        /// </summary>
        public EUIEffects LightEffect
        {
            set
            {
                LightEffectInt = value;
            }
        }

        /// <summary>
        /// Gets the dark effect.
        /// </summary>
        public EUIEffects DarkEffect
        {
            set
            {
                DarkEffectInt = value;
            }
        }

        /// <summary>
        /// Gets the light object.
        /// </summary>
        public object LightObject
        {
            set
            {
                LightObjectInt = value;
            }
        }

        /// <summary>
        /// Gets the dark object.
        /// </summary>
        public object DarkObject
        {
            set
            {
                DarkObjectInt = value;
            }
        }

        /// <summary>
        /// Gets the light brush int.
        /// </summary>
        internal UIBrushDefinition LightBrushInt { get; set; }

        /// <summary>
        /// Gets the dark brush int.
        /// </summary>
        internal UIBrushDefinition DarkBrushInt { get; set; }

        /// <summary>
        /// Gets the light effect.
        /// </summary>
        internal EUIEffects? LightEffectInt { get; set; }

        /// <summary>
        /// Gets the dark effect.
        /// </summary>
        internal EUIEffects? DarkEffectInt { get; set; }

        /// <summary>
        /// Gets the light object.
        /// </summary>
        internal object LightObjectInt { get; set; }

        /// <summary>
        /// Gets the dark object.
        /// </summary>
        internal object DarkObjectInt { get; set; }

        // ReSharper disable UnusedAutoPropertyAccessor.Local
#pragma warning disable SA1201

        private string BindingGroupName { get; set; }

        private int Delay { get; set; }

        private object FallbackValue { get; set; }

        private string StringFormat { get; set; }

        private object TargetNullValue { get; set; }

        private object AsyncState { get; set; }

        private bool BindsDirectlyToSource { get; set; }

        private IValueConverter Converter { get; set; }

        private CultureInfo ConverterCulture { get; set; }

        private object ConverterParameter { get; set; }

        private string ElementName { get; set; }

        private bool IsAsync { get; set; }

        private BindingMode Mode { get; set; }

        private bool NotifyOnSourceUpdated { get; set; }

        private bool NotifyOnTargetUpdated { get; set; }

        private bool NotifyOnValidationError { get; set; }

        private PropertyPath Path { get; set; }

        private object Source { get; set; }

        private UpdateSourceExceptionFilterCallback UpdateSourceExceptionFilter { get; set; }

        private UpdateSourceTrigger UpdateSourceTrigger { get; set; }

        private bool ValidatesOnDataErrors { get; set; }

        private bool ValidatesOnExceptions { get; set; }

        private bool ValidatesOnNotifyDataErrors { get; set; }

        private Collection<ValidationRule> ValidationRules { get; set; }

        private string XPath { get; set; }

        // ReSharper restore UnusedAutoPropertyAccessor.Local
#pragma warning restore SA1201
    }
}
