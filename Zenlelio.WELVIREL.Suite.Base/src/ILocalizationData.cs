using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenlelio.WELVIREL.Suite.Base
{
  /// <summary>
  /// Represents a text of the suite that is localized on request, optionally with format arguments.
  /// </summary>
  public interface ILocalizationData : IEquatable<ILocalizationData>
  {
    /// <summary>
    /// Gets the localized text format together with its format arguments.
    /// </summary>
    /// <param name="culture">The culture to localize for; null for the current UI culture.</param>
    /// <returns>The localized text format and its arguments.</returns>
    Tuple<string, IReadOnlyList<object>> GetLocalized(CultureInfo culture = null);

    /// <summary>
    /// Gets the localized text, formatted with its arguments.
    /// </summary>
    /// <param name="culture">The culture to localize for; null for the current UI culture.</param>
    /// <returns>The localized and formatted text.</returns>
    string GetLocalizedAndFormatted(CultureInfo culture = null);
  }
}
