using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Referencing the library itself counts as coupling, so all of these warnings are invalid.")]
  [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "XAML elements, which are used as styling or appearance definitions inherently have a high inheritance depth.")]
  [ContentProperty("Child")]
  [DefaultProperty("Child")]
  internal sealed partial class UILayerIconAppearance : UIIconAppearanceBase
  {
    #region Constructors

    /// <summary>
    /// Freezing here leaves later changes to the brush table to go through the property setters,
    /// which write the private dictionary directly.
    /// </summary>
    public UILayerIconAppearance()
    {
      // Make the definition as read-only as possible to prevent unintentional modifications
      base.Freeze();
    }

    #endregion

    #region Destructors

    public override void Dispose()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Hides the base Clone so callers get this type back without casting. The cast is valid
    /// because CreateInstanceCore always makes a UILayerIconAppearance.
    /// </summary>
    public new UILayerIconAppearance Clone()
    {
      return (UILayerIconAppearance)base.Clone();
    }

    /// <summary>
    /// Same typed wrapper as Clone, over the base CloneCurrentValue.
    /// </summary>
    public new UILayerIconAppearance CloneCurrentValue()
    {
      return (UILayerIconAppearance)base.CloneCurrentValue();
    }

    /// <summary>
    /// Returns this appearance's own entry first, otherwise the entry of the appearance named by
    /// BasedOn, checked recursively. Returns null when neither has one; the default icon appearance
    /// is consulted only by the indexer.
    /// </summary>
    public UIBrushDefinition GetDefinition(EUIColorScheme scheme, EUIIconLayers layer, EUIIconLayerStates state)
    {
      // The key identifies one scheme, layer and state combination in the private dictionary.
      var key = Key(scheme, layer, state);

      #region Read Own Layer Definition

      // Overridden key?
      if (_Definitions.ContainsKey(key))
        return _Definitions[key];

      #endregion

      #region Read Inherited Layer Definition

      // Retrieve brush from the base layer (recursively)
      if (BasedOn != null && ((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(BasedOn) is UILayerIconAppearance source)
        return source.GetDefinition(scheme, layer, state);

      #endregion

      // Sorry! Out of luck...
      return null;
    }

    /// <summary>
    /// When implemented in a derived class, creates a new instance of the
    /// <see cref="T:System.Windows.Freezable" /> derived class.
    /// </summary>
    /// <returns>The new instance.</returns>
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning creates instances through this override, so it must return this exact
      // type for the casts in Clone and CloneCurrentValue.
      return new UILayerIconAppearance();
    }

    /// <summary>
    /// Makes the current object unmodifiable or tests whether it can be made
    /// unmodifiable.
    /// </summary>
    /// <param name="isChecking">
    /// <see langword="true" /> to return an indication of whether the object can be
    /// made unmodifiable, without actually making it unmodifiable; <see langword="false" />
    /// to actually freeze the object.
    /// </param>
    /// <returns>
    /// If <paramref name="isChecking" /> is <see langword="true" />, this method
    /// returns <see langword="true" /> if the current instance can be made
    /// unmodifiable, or <see langword="false" /> if the current instance cannot be
    /// made unmodifiable. If <paramref name="isChecking" /> is <see langword="false" />,
    /// this method returns <see langword="true" /> if the current instance is now
    /// unmodifiable, or <see langword="false" /> if it cannot be made unmodifiable,
    /// with the side effect of having begun to change the frozen status of the
    /// object.
    /// </returns>
    protected override bool FreezeCore(bool isChecking)
    {
      return base.FreezeCore(isChecking);
    }

    /// <summary>
    /// Packs the three enum values into one key: scheme as is, layer shifted left 4 bits, state
    /// shifted left 8. For example, scheme 1, layer 2 and state 3 give 1 + 32 + 768 = 801.
    /// </summary>
    private static ushort Key(EUIColorScheme scheme, EUIIconLayers layer, EUIIconLayerStates state)
    {
      return (ushort)((byte)scheme + ((byte)layer << 4) + ((byte)state << 8));
    }

    #endregion

    #region Properties

    public override object Reference
    {
      get { return null; }
    }

    /// <summary>
    /// Resolves a brush through GetDefinition and falls back to the matching brush of the default
    /// icon appearance when nothing is found.
    /// </summary>
    public override Brush this[EUIColorScheme scheme, EUIIconLayers layer, EUIIconLayerStates state]
    {
      get
      {
        var definition = GetDefinition(scheme, layer, state);

        // A stored definition is used even when its Brush is null. Only a missing definition falls
        // back to the default.
        return definition != null ? definition.Brush : UIIconAppearance.Default[scheme, layer, state];
      }
      protected set { throw new AccessViolationException(); }
    }

    /// <summary>
    /// Names the appearance to inherit from. It is looked up through the application's layer
    /// storage, and only a UILayerIconAppearance result is followed.
    /// </summary>
    public Enum BasedOn { get; set; }

    #endregion

    #region Fields

    /// <summary>
    /// Holds only the combinations set on this instance. Inherited values are not copied in.
    /// </summary>
    private readonly Dictionary<ushort, UIBrushDefinition> _Definitions = new Dictionary<ushort, UIBrushDefinition>();

    #endregion
  }
}
