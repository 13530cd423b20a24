using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Provides a markup extension that enables one-way binding of LocalizationKeys.
  /// </summary>
  [ExcludeFromCodeCoverage(Justification = "This class contains no functionality and simply wraps the functionality provided by the parent class, which has already been tested.")]
  public sealed class LocalizationBinding : UILocalizationBindingBase<LocalizationKey>
  {
    /// <summary>
    /// Points the binding at the resource manager that ResourcesLocalization registers, so keys
    /// resolve against this library's texts and not another registered manager.
    /// </summary>
    protected override string ResourceManagerKeyInt { get; set; } = ResourcesLocalization.ResourceManagerKey;

    #region Constructor

    /// <summary>
    /// Create new instance.
    /// </summary>
    public LocalizationBinding()
    {
    }

    /// <summary>
    /// Create new instance.
    /// </summary>
    /// <param name="resourceKey">The localization key to localize</param>
    public LocalizationBinding(LocalizationKey resourceKey)
    {
      // Stored through the property so the value lands in ResourceKeyInt, which the base class
      // reads when it resolves the text.
      ResourceKey = resourceKey;
    }

    #endregion

    #region Properties and Attributes

    /// <summary>
    /// Localization key of the string to localize.
    /// </summary>
    [ConstructorArgument("resourceKey")]
    public LocalizationKey ResourceKey
    {
      // The public property only forwards to ResourceKeyInt; the ConstructorArgument attribute
      // ties it to the constructor parameter for XAML.
      get => ResourceKeyInt;
      set => ResourceKeyInt = value;
    }

    /// <inheritdoc cref="UILocalizationBindingBase{TResourceKey}.ForceUpperCaseInt"/>
    public bool ForceUpperCase
    {
      get => ForceUpperCaseInt;
      set => ForceUpperCaseInt = value;
    }

    /// <summary>
    /// Backing storage for the base class; the public ResourceKey property is the surface for
    /// callers and XAML.
    /// </summary>
    protected override LocalizationKey ResourceKeyInt { get; set; }

    protected override bool ForceUpperCaseInt { get; set; }

    #endregion
  }
}
