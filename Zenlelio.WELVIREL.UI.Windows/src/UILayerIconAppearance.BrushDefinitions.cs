using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Referencing the library itself counts as coupling, so all of these warnings are invalid.")]
  [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "XAML elements, which are used as styling or appearance definitions inherently have a high inheritance depth.")]
  [SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1648:InheritDocMustBeUsedWithInheritingClass", Justification = "This documentation applies to the specified class.")]
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This class is compiled automatically.")]
  internal partial class UILayerIconAppearance 
  {
    #region Properties

    /// <summary>
    /// Gets or sets the LightBackgroundDefault (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundDefault
    {
      // Reading returns the inherited or null value when this instance has no own entry, so the
      // value read may not be stored here.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Default); }
      // Any assignment, null included, creates an own entry. GetDefinition then returns that entry
      // and stops looking at BasedOn, so a null entry hides inherited values.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundHovered
    {
      // Resolves like every getter in this file: own entry, then BasedOn chain, then null.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own entry for this combination. It does not touch the BasedOn
      // appearance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundPressed
    {
      // Null means neither this instance nor its BasedOn chain defines the pressed background for
      // the light scheme.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Pressed); }
      // The key must use the same three values as the getter above, or the setter writes to a
      // different entry than the getter reads.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundActivated
    {
      // Falls through to BasedOn only when this instance has no entry at all for this key.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Activated); }
      // Writing a value read from the getter copies an inherited definition into this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundActivatedHovered
    {
      // The scheme, layer and state here must match the property name, because XAML sets values by
      // name.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedHovered); }
      // Assigning null stores an entry, so the default icon appearance is used through the indexer
      // rather than the BasedOn value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundActivatedPressed
    {
      // Uses the same packed key as the setter below.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedPressed); }
      // Writes only this instance's dictionary. Other appearances based on this one see the change
      // on their next lookup.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelected
    {
      // Returns null when no appearance in the BasedOn chain defines this state.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Selected); }
      // Later assignments replace earlier ones for the same key. The dictionary never holds
      // duplicates.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelectedHovered
    {
      // Reads through GetDefinition, so the lookup follows BasedOn recursively.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedHovered); }
      // Stored under the light scheme and Background layer, combined with the SelectedHovered
      // state.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelectedPressed
    {
      // An own entry, even null, wins over the BasedOn value.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedPressed); }
      // The packed key keeps this combination apart from the other states of the same layer.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelectedActivated
    {
      // Resolved through the BasedOn chain when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivated); }
      // Overwrites only this instance's value for this combination.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelectedActivatedHovered
    {
      // Null means neither this instance nor its BasedOn chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedHovered); }
      // An entry written here hides any inherited value for this combination.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelectedActivatedPressed
    {
      // Same lookup order as the other getters: own entry, BasedOn, then null.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedPressed); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundActivatedDisabled
    {
      // Returns the BasedOn value when this instance has no own entry for this key.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedDisabled); }
      // Keyed with the ActivatedDisabled state. That key must stay distinct from the Activated and
      // Disabled keys.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelectedDisabled
    {
      // Reads through the BasedOn chain when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedDisabled); }
      // An own entry replaces the inherited SelectedDisabled value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundSelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundSelectedActivatedDisabled
    {
      // Returns null when no appearance in the chain defines this combination.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Only this instance's dictionary changes.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightBackgroundDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightBackgroundDisabled
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Disabled); }
      // Writing null here stops inheritance for this combination.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Background, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1Default (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1Default
    {
      // The first foreground layer resolves separately from the background, so an inherited
      // background does not fill in a missing foreground.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Default); }
      // Shifting the layer by 4 bits keeps Foreground1 keys apart from Background keys that share
      // the same scheme and state.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1Hovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1Hovered
    {
      // Follows the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own value for this key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1Pressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1Pressed
    {
      // Null is returned when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Pressed); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1Activated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1Activated
    {
      // An own entry, even null, wins over the inherited one.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Activated); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1ActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1ActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedHovered); }
      // Shares the ActivatedHovered state with the Background key, but the layer bits differ.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1ActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1ActivatedPressed
    {
      // Returns the BasedOn value when this instance has no own entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedPressed); }
      // Replaces only this instance's value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1Selected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1Selected
    {
      // Reads through the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Selected); }
      // An entry written here hides the inherited value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1SelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1SelectedHovered
    {
      // Returns null when no appearance in the chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedHovered); }
      // Later assignments replace earlier ones for the same key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1SelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1SelectedPressed
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedPressed); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1SelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1SelectedActivated
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivated); }
      // Assigning null keeps an entry that blocks inheritance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1SelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1SelectedActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedHovered); }
      // Keyed with Foreground1 and the SelectedActivatedHovered state.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1SelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1SelectedActivatedPressed
    {
      // Null means neither this instance nor its chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedPressed); }
      // Overwrites any earlier value for this key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1ActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1ActivatedDisabled
    {
      // Reads through BasedOn when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedDisabled); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1SelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1SelectedDisabled
    {
      // Returns the inherited value on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedDisabled); }
      // An own entry replaces the inherited one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1SelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1SelectedActivatedDisabled
    {
      // Returns null when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground1Disabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground1Disabled
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Disabled); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2Default (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2Default
    {
      // The second foreground layer has its own keys and does not fall back to Foreground1.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Default); }
      // The layer bits keep these keys apart from Foreground1 keys with the same scheme and state.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2Hovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2Hovered
    {
      // Follows the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2Pressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2Pressed
    {
      // Returns null when no appearance defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Pressed); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2Activated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2Activated
    {
      // An own entry, even null, wins over the inherited one.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Activated); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2ActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2ActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedHovered); }
      // Replaces only this instance's value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2ActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2ActivatedPressed
    {
      // Reads through the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedPressed); }
      // An entry written here hides the inherited value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2Selected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2Selected
    {
      // Returns null when the chain has no definition.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Selected); }
      // Later assignments replace earlier ones for the same key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2SelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2SelectedHovered
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedHovered); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2SelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2SelectedPressed
    {
      // Falls through to BasedOn only when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedPressed); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2SelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2SelectedActivated
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivated); }
      // Overwrites any earlier value for this key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2SelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2SelectedActivatedHovered
    {
      // Null means nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedHovered); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2SelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2SelectedActivatedPressed
    {
      // Returns the inherited value on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedPressed); }
      // An own entry replaces the inherited one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2ActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2ActivatedDisabled
    {
      // Reads through BasedOn when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedDisabled); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2SelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2SelectedDisabled
    {
      // Returns null when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedDisabled); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2SelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2SelectedActivatedDisabled
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground2Disabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground2Disabled
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Disabled); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3Default (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3Default
    {
      // The third foreground layer resolves on its own and does not fall back to the other layers.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Default); }
      // The layer bits separate these keys from those of the other layers.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3Hovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3Hovered
    {
      // Follows the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3Pressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3Pressed
    {
      // Returns null when no appearance defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Pressed); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3Activated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3Activated
    {
      // An own entry, even null, wins over the inherited one.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Activated); }
      // Replaces only this instance's value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3ActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3ActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedHovered); }
      // An entry written here hides the inherited value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3ActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3ActivatedPressed
    {
      // Reads through the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedPressed); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3Selected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3Selected
    {
      // Returns null when the chain has no definition.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Selected); }
      // Later assignments replace earlier ones for the same key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3SelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3SelectedHovered
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedHovered); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3SelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3SelectedPressed
    {
      // Falls through to BasedOn only when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedPressed); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3SelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3SelectedActivated
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivated); }
      // Overwrites any earlier value for this key.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3SelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3SelectedActivatedHovered
    {
      // Null means nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedHovered); }
      // An own entry replaces the inherited one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3SelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3SelectedActivatedPressed
    {
      // Returns the inherited value on a miss.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedPressed); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3ActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3ActivatedDisabled
    {
      // Reads through BasedOn when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedDisabled); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3SelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3SelectedDisabled
    {
      // Returns null when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedDisabled); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3SelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3SelectedActivatedDisabled
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the LightForeground3Disabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition LightForeground3Disabled
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Disabled); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.LightBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundDefault (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundDefault
    {
      // Dark-scheme keys differ from light-scheme keys only in the low bits, so a missing dark
      // value never falls back to the light value.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Default); }
      // Keyed with DarkBackground. It must not reuse the LightBackground key of the same layer and
      // state.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundHovered
    {
      // Follows the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundPressed
    {
      // Returns null when no appearance defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Pressed); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundActivated
    {
      // An own entry, even null, wins over the inherited one.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Activated); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedHovered); }
      // Replaces only this instance's value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundActivatedPressed
    {
      // Reads through the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedPressed); }
      // An entry written here hides the inherited value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelected
    {
      // Returns null when the chain has no definition.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Selected); }
      // Later assignments replace earlier ones for the same key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelectedHovered
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedHovered); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelectedPressed
    {
      // Falls through to BasedOn only when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedPressed); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelectedActivated
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivated); }
      // Overwrites any earlier value for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelectedActivatedHovered
    {
      // Null means nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedHovered); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelectedActivatedPressed
    {
      // Returns the inherited value on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedPressed); }
      // An own entry replaces the inherited one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundActivatedDisabled
    {
      // Reads through BasedOn when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedDisabled); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelectedDisabled
    {
      // Returns null when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedDisabled); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundSelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundSelectedActivatedDisabled
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkBackgroundDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkBackgroundDisabled
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Disabled); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Background, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1Default (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1Default
    {
      // A dark Foreground1 value resolves on its own and does not fall back to the dark background
      // or the light foreground.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Default); }
      // The scheme and layer bits together keep this key distinct.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1Hovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1Hovered
    {
      // Follows the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1Pressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1Pressed
    {
      // Returns null when no appearance defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Pressed); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1Activated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1Activated
    {
      // An own entry, even null, wins over the inherited one.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Activated); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1ActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1ActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedHovered); }
      // Replaces only this instance's value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1ActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1ActivatedPressed
    {
      // Reads through the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedPressed); }
      // An entry written here hides the inherited value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1Selected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1Selected
    {
      // Returns null when the chain has no definition.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Selected); }
      // Later assignments replace earlier ones for the same key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1SelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1SelectedHovered
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedHovered); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1SelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1SelectedPressed
    {
      // Falls through to BasedOn only when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedPressed); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1SelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1SelectedActivated
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivated); }
      // Overwrites any earlier value for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1SelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1SelectedActivatedHovered
    {
      // Null means nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedHovered); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1SelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1SelectedActivatedPressed
    {
      // Returns the inherited value on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedPressed); }
      // An own entry replaces the inherited one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1ActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1ActivatedDisabled
    {
      // Reads through BasedOn when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedDisabled); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1SelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1SelectedDisabled
    {
      // Returns null when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedDisabled); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1SelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1SelectedActivatedDisabled
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground1Disabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground1Disabled
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Disabled); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground1, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2Default (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2Default
    {
      // A dark Foreground2 value does not fall back to dark Foreground1.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Default); }
      // The layer bits separate this key from the other dark layers.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2Hovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2Hovered
    {
      // Follows the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2Pressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2Pressed
    {
      // Returns null when no appearance defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Pressed); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2Activated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2Activated
    {
      // An own entry, even null, wins over the inherited one.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Activated); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2ActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2ActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedHovered); }
      // Replaces only this instance's value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2ActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2ActivatedPressed
    {
      // Reads through the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedPressed); }
      // An entry written here hides the inherited value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2Selected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2Selected
    {
      // Returns null when the chain has no definition.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Selected); }
      // Later assignments replace earlier ones for the same key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2SelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2SelectedHovered
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedHovered); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2SelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2SelectedPressed
    {
      // Falls through to BasedOn only when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedPressed); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2SelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2SelectedActivated
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivated); }
      // Overwrites any earlier value for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2SelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2SelectedActivatedHovered
    {
      // Null means nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedHovered); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2SelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2SelectedActivatedPressed
    {
      // Returns the inherited value on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedPressed); }
      // An own entry replaces the inherited one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2ActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2ActivatedDisabled
    {
      // Reads through BasedOn when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedDisabled); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2SelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2SelectedDisabled
    {
      // Returns null when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedDisabled); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2SelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2SelectedActivatedDisabled
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground2Disabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground2Disabled
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Disabled); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground2, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3Default (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3Default
    {
      // A dark Foreground3 value does not fall back to the other dark layers.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Default); }
      // The layer bits separate this key from the other dark layers.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Default)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3Hovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3Hovered
    {
      // Follows the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Hovered); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Hovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3Pressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3Pressed
    {
      // Returns null when no appearance defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Pressed); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Pressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3Activated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3Activated
    {
      // An own entry, even null, wins over the inherited one.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Activated); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Activated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3ActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3ActivatedHovered
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedHovered); }
      // Replaces only this instance's value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3ActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3ActivatedPressed
    {
      // Reads through the BasedOn chain on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedPressed); }
      // An entry written here hides the inherited value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3Selected (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3Selected
    {
      // Returns null when the chain has no definition.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Selected); }
      // Later assignments replace earlier ones for the same key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Selected)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3SelectedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3SelectedHovered
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedHovered); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3SelectedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3SelectedPressed
    {
      // Falls through to BasedOn only when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedPressed); }
      // Assigning null stores an entry rather than removing one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3SelectedActivated (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3SelectedActivated
    {
      // Resolved own entry first, then through BasedOn.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivated); }
      // Overwrites any earlier value for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivated)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3SelectedActivatedHovered (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3SelectedActivatedHovered
    {
      // Null means nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedHovered); }
      // Stored only in this instance.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedHovered)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3SelectedActivatedPressed (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3SelectedActivatedPressed
    {
      // Returns the inherited value on a miss.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedPressed); }
      // An own entry replaces the inherited one.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedPressed)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3ActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3ActivatedDisabled
    {
      // Reads through BasedOn when this instance has no entry.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedDisabled); }
      // Assigning null blocks inheritance for this key.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.ActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3SelectedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3SelectedDisabled
    {
      // Returns null when nothing in the chain defines it.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedDisabled); }
      // Writes this instance's dictionary only.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3SelectedActivatedDisabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3SelectedActivatedDisabled
    {
      // Same lookup order as the other getters.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedDisabled); }
      // Overwrites any earlier own value.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.SelectedActivatedDisabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the DarkForeground3Disabled (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UIBrushDefinition DarkForeground3Disabled
    {
      // Falls through to BasedOn only when this instance has no entry at all.
      get { return GetDefinition(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Disabled); }
      // Stored only in this instance. This is the last of the packed-key properties.
      set { _Definitions[Key(EUIColorScheme.DarkBackground, EUIIconLayers.Foreground3, EUIIconLayerStates.Disabled)] = value; }
    }

    /// <summary>
    /// Gets or sets the Area (see how to localize this property) of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public EUILayoutAreaType Area { get; set; }

    /// <summary>
    /// Gets or sets the Child of the style to apply to a <see cref="UIIconAppearance" />.
    /// </summary>
    public UILayerIconAppearance Child { get; set; }

    #endregion
  }
}
