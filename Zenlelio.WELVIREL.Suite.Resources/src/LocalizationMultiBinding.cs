/*
 * Exposes a XAML multi-binding of localization keys, with child bindings as its content, adding a
 * public upper-case switch and using the resource manager that ResourcesLocalization registers.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Provides a one-way binding for multiple localization keys.
  /// </summary>
  [ContentProperty(nameof(Bindings))]
  [ExcludeFromCodeCoverage(Justification = "This class contains no functionality and simply wraps the functionality provided by the parent class, which has already been tested.")]
  public sealed class LocalizationMultiBinding : UILocalizationMultiBindingBase
  {
    /// <inheritdoc cref="UILocalizationBindingBase{TResourceKey}.ForceUpperCaseInt"/>
    public bool ForceUpperCase
    {
      get => ForceUpperCaseInt;
      set => ForceUpperCaseInt = value;
    }

    protected override bool ForceUpperCaseInt { get; set; }

    /// <summary>
    /// Reading ResourceManagerKey here runs the ResourcesLocalization static constructor first, so
    /// the texts manager is registered before any lookup.
    /// </summary>
    protected override string ResourceManagerKeyInt { get; set; } = ResourcesLocalization.ResourceManagerKey;
  }
}
