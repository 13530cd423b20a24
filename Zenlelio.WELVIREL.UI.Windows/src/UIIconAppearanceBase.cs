/*
 * Defines an abstract icon appearance: one brush for each color scheme, icon layer and interaction
 * state. Subclasses implement the three-key indexer and fill it through its protected setter.
 * GetLayerStates copies the sixteen state brushes of one scheme and layer into a read-only
 * snapshot. Equals compares either by Reference identity or by walking every scheme, non-default
 * layer and state. The nested converter turns XAML strings into appearances through
 * UIIconAppearance.Parse, and writes back as text only the appearances that carry a Reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>Icon appearance in specific or in all color schemes.</summary>
    [TypeConverter(typeof(UIIconAppearanceConverter))]
    public abstract class UIIconAppearanceBase : Animatable, IEquatable<UIIconAppearanceBase>, IUIObjectReference, IDisposable
    {
        /// <summary>
        /// Every color scheme value, computed once and shared by all instances as the outer loop
        /// bound in Equals.
        /// </summary>
        protected static readonly List<EUIColorScheme> _Schemes = Enum.GetValues(typeof(EUIColorScheme)).Cast<EUIColorScheme>().ToList();
        /// <summary>
        /// default(EUIIconLayers), the value 0, is removed, so Equals never asks the indexer for
        /// that layer.
        /// </summary>
        protected static readonly List<EUIIconLayers> _Layers = Enum.GetValues(typeof(EUIIconLayers)).Cast<EUIIconLayers>().Except(new[] { default(EUIIconLayers) }).ToList();
        /// <summary>
        /// All sixteen states are listed, so Equals compares each state of each scheme and layer.
        /// </summary>
        protected static readonly List<EUIIconLayerStates> _States = Enum.GetValues(typeof(EUIIconLayerStates)).Cast<EUIIconLayerStates>().ToList();

        /// <summary>
        /// This is a flat index, not bit flags: Activated (3) | Hovered (1) gives 3, which is
        /// Activated and not ActivatedHovered (4), so combined states must be picked by name.
        /// </summary>
        public enum EUIIconLayerStates : byte
        {
            Default = 0,
            Hovered = 1,
            Pressed = 2,
            Activated = 3,
            ActivatedHovered = 4,
            ActivatedPressed = 5,
            Selected = 6,
            SelectedHovered = 7,
            SelectedPressed = 8,
            SelectedActivated = 9,
            SelectedActivatedHovered = 10,
            SelectedActivatedPressed = 11,
            ActivatedDisabled = 12,
            SelectedDisabled = 13,
            SelectedActivatedDisabled = 14,
            Disabled = 15
        }

        /// <summary>
        /// Abstract: what it releases is decided by each subclass.
        /// </summary>
        public abstract void Dispose();

        /// <summary>Implicit reference to the icon appearance. Dictionary of <see cref="EUIIconLayers"/> and <see cref="Brush"/>.</summary>
        public abstract object Reference { get; }

        /// <summary>
        /// The setter is protected, so only subclasses can assign brushes; outside code can only
        /// read them per scheme, layer and state.
        /// </summary>
        public abstract Brush this[EUIColorScheme scheme, EUIIconLayers layer, EUIIconLayerStates state] { get; protected set; }

        /// <summary>
        /// Reads the indexer sixteen times and wraps the results in a new read-only dictionary, so
        /// later changes through the indexer do not show in a dictionary already returned.
        /// </summary>
        public IReadOnlyDictionary<EUIIconLayerStates, Brush> GetLayerStates(EUIColorScheme scheme, EUIIconLayers layer) => new ReadOnlyDictionary<EUIIconLayerStates, Brush>(new Dictionary<EUIIconLayerStates, Brush>
        {
            { EUIIconLayerStates.Default, this[scheme, layer, EUIIconLayerStates.Default] },
            { EUIIconLayerStates.Hovered, this[scheme, layer, EUIIconLayerStates.Hovered] },
            { EUIIconLayerStates.Pressed, this[scheme, layer, EUIIconLayerStates.Pressed] },
            { EUIIconLayerStates.Activated, this[scheme, layer, EUIIconLayerStates.Activated] },
            { EUIIconLayerStates.ActivatedHovered, this[scheme, layer, EUIIconLayerStates.ActivatedHovered] },
            { EUIIconLayerStates.ActivatedPressed, this[scheme, layer, EUIIconLayerStates.ActivatedPressed] },
            { EUIIconLayerStates.Selected, this[scheme, layer, EUIIconLayerStates.Selected] },
            { EUIIconLayerStates.SelectedHovered, this[scheme, layer, EUIIconLayerStates.SelectedHovered] },
            { EUIIconLayerStates.SelectedPressed, this[scheme, layer, EUIIconLayerStates.SelectedPressed] },
            { EUIIconLayerStates.SelectedActivated, this[scheme, layer, EUIIconLayerStates.SelectedActivated] },
            { EUIIconLayerStates.SelectedActivatedHovered, this[scheme, layer, EUIIconLayerStates.SelectedActivatedHovered] },
            { EUIIconLayerStates.SelectedActivatedPressed, this[scheme, layer, EUIIconLayerStates.SelectedActivatedPressed] },
            { EUIIconLayerStates.ActivatedDisabled, this[scheme, layer, EUIIconLayerStates.ActivatedDisabled] },
            { EUIIconLayerStates.SelectedDisabled, this[scheme, layer, EUIIconLayerStates.SelectedDisabled] },
            { EUIIconLayerStates.SelectedActivatedDisabled, this[scheme, layer, EUIIconLayerStates.SelectedActivatedDisabled] },
            { EUIIconLayerStates.Disabled, this[scheme, layer, EUIIconLayerStates.Disabled] }
        });

        /// <summary>
        /// With no Reference on either side, the cost is schemes × layers × 16 indexer reads on
        /// each instance.
        /// </summary>
        public bool Equals(UIIconAppearanceBase other)
        {
            if (other is null) return false;
            // The == here is on object, so it compares identity. Two appearances with different
            // but equal Reference objects count as unequal, and if only one side has a Reference
            // the result is false without looking at any brushes.
            if (Reference != null || other.Reference != null) return Reference == other.Reference;
            // Only reached when both References are null; the first mismatching brush ends the
            // walk with false.
            foreach (var scheme in _Schemes)
            {
                foreach (var layer in _Layers)
                {
                    foreach (var state in _States)
                    {
                        // Brush comparison is delegated to UIColorsHelpers.Equals rather than
                        // Brush.Equals.
                        if (!UIColorsHelpers.Equals(this[scheme, layer, state], other[scheme, layer, state]))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Attached through the TypeConverter attribute on the class, so XAML attribute strings for
        /// this type pass through here.
        /// </summary>
        private sealed class UIIconAppearanceConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

            /// <summary>
            /// The destination type is ignored: conversion is offered whenever there is no context
            /// or the context has no instance.
            /// </summary>
            public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType) => context == null || context.Instance == null;

            public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
            {
                // Non-string and blank input is not parsed here but handed to the base
                // TypeConverter behaviour.
                if (value is not string text || string.IsNullOrWhiteSpace(text))
                    return base.ConvertFrom(context, culture, value);
                return UIIconAppearance.Parse(text);
            }

            /// <summary>
            /// Only a UIIconAppearance with a non-null Reference becomes a string via its ToString.
            /// Any other value, such as an appearance made only of brushes, goes to the base
            /// converter.
            /// </summary>
            public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
            {
                if (value is not UIIconAppearance a || a.Reference == null)
                    return base.ConvertTo(context, culture, value, destinationType);
                return a.ToString();
            }
        }
    }
}
