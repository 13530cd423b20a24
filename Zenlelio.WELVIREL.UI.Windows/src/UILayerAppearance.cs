/*
 * Stores brush definitions for one UI layer, one per color scheme and state, and resolves the
 * brush to use for a requested scheme and state. The LightX/DarkX properties write into a
 * dictionary under a packed 16-bit key. Reads walk a static table of compatible fallback states
 * and, when IsIgnoreUndefinedStates is set, also try the other scheme. At each step the layer's
 * own entry wins, and if it has none the BasedOn appearance from ApplicationResources is asked.
 * GetStates gathers the states the layer covers from its own entries, BasedOn and Child, and
 * caches the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
  /// <summary>
  /// ContentProperty makes a nested element in XAML markup assign Child.
  /// </summary>
  [DefaultProperty(nameof(Child))]
  [ContentProperty(nameof(Child))]
  internal sealed class UILayerAppearance :
    IUILayerAppearance,
    IEquatable<UILayerAppearance>
  {
    #region Constants and Fields

    /// <summary>
    /// States this layer covers. SetDefinition adds to it directly, and GetStates completes it once
    /// and then returns it as the cached result.
    /// </summary>
    private readonly HashSet<EUILayerState> _States = new HashSet<EUILayerState>();

    private static readonly EUIColorScheme[] _SchemesLight = {EUIColorScheme.Light};

    private static readonly EUIColorScheme[] _SchemesDark = {EUIColorScheme.Dark};

    private static readonly EUIColorScheme[] _SchemesLightDark = {EUIColorScheme.Light, EUIColorScheme.Dark};

    private static readonly EUIColorScheme[] _SchemesDarkLight = {EUIColorScheme.Dark, EUIColorScheme.Light};

    /// <summary>
    /// Fallback lists per state, built once at type initialization. Index 0 of every list is the
    /// state itself.
    /// </summary>
    private static readonly IReadOnlyDictionary<EUILayerState, EUILayerState[]> _CompatibleStates = GenerateCompatibleStates(false);

    /// <summary>
    /// Variant used when IsIgnoreUndefinedStates is set. Every non-Enabled list ends with Enabled,
    /// and Pressed and PressedFocused also fall back to Hovered.
    /// </summary>
    private static readonly IReadOnlyDictionary<EUILayerState, EUILayerState[]> _CompatibleStatesIgnoreUndefinedStates = GenerateCompatibleStates(true);

    /// <summary>
    /// Entries keyed by Key(scheme, state). A key present with a null value still counts as set:
    /// GetDefinition returns that null instead of asking BasedOn.
    /// </summary>
    private readonly Dictionary<UInt16, UIBrushDefinition> _Definitions = new Dictionary<UInt16, UIBrushDefinition>();

    /// <summary>
    /// Set after the first GetStates call, so later calls skip recomputation even if BasedOn, Child
    /// or definitions change.
    /// </summary>
    private Boolean _GotAllStates;

    #endregion

    #region Instance Lifetime

    /// <summary>
    /// Compares Light, Dark and the keyed definitions sorted by key, so insertion order does not
    /// matter. BasedOn, Child, Area and the flags are not compared.
    /// </summary>
    public Boolean Equals(UILayerAppearance other)
    {
      return other is object
             && Light == other.Light
             && Dark == other.Dark
             && _Definitions.OrderBy(pair => pair.Key).ToList().SequenceEqual(other._Definitions.OrderBy(pair => pair.Key).ToList());
    }

    /// <summary>
    /// Object.Equals handles null and same-reference cases, then calls the Equals(Object) override.
    /// </summary>
    public static Boolean operator ==(UILayerAppearance a, UILayerAppearance b)
    {
      return Object.Equals(a, b);
    }

    public static Boolean operator !=(UILayerAppearance a, UILayerAppearance b)
    {
      return !Object.Equals(a, b);
    }

    public override Boolean Equals(Object other)
    {
      return this.Equals(other as UILayerAppearance);
    }

    /// <summary>
    /// A constant hash never contradicts Equals, but hashed collections put every instance in the
    /// same bucket.
    /// </summary>
    public override Int32 GetHashCode()
    {
      return 0;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Only the first call merges inherited and child states. A definition explicitly set to null
    /// removes its state even when BasedOn or Child supplied it.
    /// </summary>
    internal IReadOnlyCollection<EUILayerState> GetStates()
    {
      if (this._GotAllStates)
      {
        return this._States;
      }
      // BasedOn is resolved through the application resource storage; anything other than a
      // UILayerAppearance there is skipped.
      if (this.BasedOn is object &&
          ((IUILayersStorage) ApplicationResources.Instance).GetLayerAppearance(this.BasedOn) is UILayerAppearance basedOn)
      {
        this._States.UnionWith(basedOn.GetStates());
      }
      if (this.Child is object)
      {
        this._States.UnionWith(this.Child.GetStates());
      }
      foreach (var pair in this._Definitions)
      {
        if (pair.Value is null)
        {
          // The low byte of the key is the state, so the cast recovers it regardless of scheme.
          this._States.Remove((EUILayerState) (Byte) pair.Key);
        }
      }
      if (this.IsIgnoreUndefinedStates)
      {
        // Finds states not yet covered whose fallbacks, apart from themselves and Enabled, include
        // a covered state, and pairs each with its fallback list minus itself. With {Enabled,
        // Hovered} covered, this yields Pressed [Hovered, Enabled], PressedFocused [Pressed,
        // Hovered, Enabled] and HoveredFocused [Hovered, Enabled].
        var missingStatesPairs = _CompatibleStatesIgnoreUndefinedStates.Where(pair => !this._States.Contains(pair.Key) && this._States.Overlaps(pair.Value.Except(new[] {pair.Key, EUILayerState.Enabled}))).Select(pair => new
        {
          Key = pair.Key,
          Value = pair.Value.Where(state => state != pair.Key).ToArray()
        }).ToList();
        // Keeps only candidates whose fallbacks name no other candidate. In the example above
        // PressedFocused is dropped because Pressed is itself a candidate, leaving Pressed and
        // HoveredFocused to be added.
        var missingStates = missingStatesPairs.Where(pair => !pair.Value.Any(state => missingStatesPairs.Any(p => p.Key == state))).Select(pair => pair.Key).ToList();
        this._States.UnionWith(missingStates);
      }
      this._GotAllStates = true;
      return this._States;
    }

    /// <summary>
    /// Packs state into the low byte and scheme into the high byte. For example, scheme byte 1 and
    /// state byte 3 give 0x0103, which is 259.
    /// </summary>
    private static UInt16 Key(EUIColorScheme scheme, EUILayerState state)
    {
      return unchecked((UInt16) ((Byte) state + ((Byte) scheme << 8)));
    }

    /// <summary>
    /// Exact lookup for one scheme and state. On a miss, BasedOn answers with its own full fallback
    /// resolution, using its own IsIgnoreUndefinedStates.
    /// </summary>
    private UIBrushDefinition GetDefinition(EUIColorScheme scheme, EUILayerState state)
    {
      var key = Key(scheme, state);
      if (this._Definitions.ContainsKey(key))
      {
        return this._Definitions[key];
      }
      return this.BasedOn is object
             && ((IUILayersStorage) ApplicationResources.Instance).GetLayerAppearance(this.BasedOn) is UILayerAppearance basedOn
             ? basedOn.GetCompatibleDefinition(scheme, state)
             : null;
    }

    /// <summary>
    /// The state is recorded even when value is null. GetStates later removes it again for null
    /// values.
    /// </summary>
    private void SetDefinition(EUIColorScheme scheme, EUILayerState state, UIBrushDefinition value)
    {
      this._States.Add(state);
      this._Definitions[Key(scheme, state)] = value;
    }

    /// <summary>
    /// The outer loop is the scheme, so every fallback state in the requested scheme is tried
    /// before the other scheme. For Light and ReadOnly with ignore mode, the order is Light
    /// ReadOnly, Light Disabled, Light Enabled, then Dark ReadOnly, Dark Disabled, Dark Enabled.
    /// Any scheme other than Light is handled like Dark.
    /// </summary>
    private UIBrushDefinition GetCompatibleDefinition(EUIColorScheme scheme, EUILayerState state)
    {
      var schemes = scheme == EUIColorScheme.Light
                    ? this.IsIgnoreUndefinedStates
                      ? _SchemesLightDark
                      : _SchemesLight
                    : this.IsIgnoreUndefinedStates
                      ? _SchemesDarkLight
                      : _SchemesDark;
      var states = this.IsIgnoreUndefinedStates
                   ? _CompatibleStatesIgnoreUndefinedStates[state]
                   : _CompatibleStates[state];
      foreach (var compatibleScheme in schemes)
      {
        foreach (var compatibleState in states)
        {
          var definition = this.GetDefinition(compatibleScheme, compatibleState);
          // A stored null counts as a miss here, so resolution moves on to the next fallback.
          if (definition != null)
          {
            return definition;
          }
        }
      }
      return null;
    }

    private static IReadOnlyDictionary<EUILayerState, EUILayerState[]> GenerateCompatibleStates(Boolean isIgnoreUndefinedStates)
    {
      // Every value of EUILayerState must have a case below; otherwise the default branch throws
      // while the static fields are being initialized.
      var states = Enum.GetValues(typeof(EUILayerState)).Cast<EUILayerState>().ToList();
      var dictionary = new Dictionary<EUILayerState, EUILayerState[]>();
      foreach (var state in states)
      {
        var compatibleStates = new List<EUILayerState>();
        switch (state)
        {
          case EUILayerState.Enabled:
          case EUILayerState.Disabled:
          case EUILayerState.Focused:
          case EUILayerState.Hovered:
            compatibleStates.Add(state);
            break;
          case EUILayerState.ReadOnly:
            compatibleStates.Add(state);
            compatibleStates.Add(EUILayerState.Disabled);
            break;
          case EUILayerState.HoveredReadOnly:
          case EUILayerState.FocusedReadOnly:
            compatibleStates.Add(state);
            compatibleStates.Add(EUILayerState.ReadOnly);
            compatibleStates.Add(EUILayerState.Disabled);
            break;
          case EUILayerState.HoveredFocused:
            compatibleStates.Add(state);
            compatibleStates.Add(EUILayerState.Hovered);
            break;
          case EUILayerState.Pressed:
            compatibleStates.Add(state);
            if (isIgnoreUndefinedStates)
            {
              compatibleStates.Add(EUILayerState.Hovered);
            }
            break;
          case EUILayerState.PressedFocused:
            compatibleStates.Add(state);
            compatibleStates.Add(EUILayerState.Pressed);
            if (isIgnoreUndefinedStates)
            {
              compatibleStates.Add(EUILayerState.Hovered);
            }
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
        // Enabled is the last resort for every other state, and is not added twice to its own
        // list.
        if (isIgnoreUndefinedStates && state != EUILayerState.Enabled)
        {
          compatibleStates.Add(EUILayerState.Enabled);
        }
        dictionary[state] = compatibleStates.ToArray();
      }
      return new System.Collections.ObjectModel.ReadOnlyDictionary<EUILayerState, EUILayerState[]>(dictionary);
    }

    #endregion

    #region Public

    public Enum BasedOn { get; set; }

    public Boolean IsIgnoreUndefinedStates { get; set; }

    public Boolean IsButtonTarget { get; set; }

    public Boolean IsTextBoxTarget { get; set; }

    public Boolean IsNumericBoxTarget { get; set; }

    public Boolean IsCheckBoxTarget { get; set; }

    public Boolean IsMenuItemTarget { get; set; }

    public Boolean IsThumbnailTarget { get; set; }

    /// <summary>
    /// Resolves through the fallback chain and returns null when no definition, or no brush, is
    /// found.
    /// </summary>
    public Brush this[EUIColorScheme scheme, EUILayerState state]
    {
      get
      {
        var brush = this.GetCompatibleDefinition(scheme, state)?.Brush;
        return brush;
      }
    }

    public UIBrushDefinition LightDisabled
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.Disabled);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.Disabled, value);
    }

    public UIBrushDefinition LightHoveredReadOnly
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.HoveredReadOnly);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.HoveredReadOnly, value);
    }

    public UIBrushDefinition LightFocusedReadOnly
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.FocusedReadOnly);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.FocusedReadOnly, value);
    }

    public UIBrushDefinition LightReadOnly
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.ReadOnly);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.ReadOnly, value);
    }

    public UIBrushDefinition LightPressedFocused
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.PressedFocused);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.PressedFocused, value);
    }

    public UIBrushDefinition LightHoveredFocused
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.HoveredFocused);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.HoveredFocused, value);
    }

    public UIBrushDefinition LightPressed
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.Pressed);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.Pressed, value);
    }

    public UIBrushDefinition LightHovered
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.Hovered);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.Hovered, value);
    }

    public UIBrushDefinition LightFocused
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.Focused);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.Focused, value);
    }

    public UIBrushDefinition LightEnabled
    {
      get => this.GetDefinition(EUIColorScheme.Light, EUILayerState.Enabled);
      set => this.SetDefinition(EUIColorScheme.Light, EUILayerState.Enabled, value);
    }

    public UIBrushDefinition DarkDisabled
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.Disabled);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.Disabled, value);
    }

    public UIBrushDefinition DarkHoveredReadOnly
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.HoveredReadOnly);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.HoveredReadOnly, value);
    }

    public UIBrushDefinition DarkFocusedReadOnly
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.FocusedReadOnly);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.FocusedReadOnly, value);
    }

    public UIBrushDefinition DarkReadOnly
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.ReadOnly);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.ReadOnly, value);
    }

    public UIBrushDefinition DarkPressedFocused
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.PressedFocused);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.PressedFocused, value);
    }

    public UIBrushDefinition DarkHoveredFocused
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.HoveredFocused);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.HoveredFocused, value);
    }

    public UIBrushDefinition DarkPressed
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.Pressed);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.Pressed, value);
    }

    public UIBrushDefinition DarkHovered
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.Hovered);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.Hovered, value);
    }

    public UIBrushDefinition DarkFocused
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.Focused);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.Focused, value);
    }

    public UIBrushDefinition DarkEnabled
    {
      get => this.GetDefinition(EUIColorScheme.Dark, EUILayerState.Enabled);
      set => this.SetDefinition(EUIColorScheme.Dark, EUILayerState.Enabled, value);
    }

    public UIBrushDefinition Light { get; set; }

    public UIBrushDefinition Dark { get; set; }

    /// <summary>
    /// Uses only Light and Dark, independent of the per-state definitions and BasedOn; unknown
    /// schemes give null.
    /// </summary>
    public Brush this[EUIColorScheme scheme]
    {
      get
      {
        switch (scheme)
        {
          case EUIColorScheme.Light:
            return this.Light?.Brush;
          case EUIColorScheme.Dark:
            return this.Dark?.Brush;
          default:
            return null;
        }
      }
    }

    public EUILayoutAreaType Area { get; set; }

    /// <summary>
    /// Contributes only to GetStates, not to brush lookup.
    /// </summary>
    public UILayerAppearance Child { get; set; }

    #endregion
  }
}
