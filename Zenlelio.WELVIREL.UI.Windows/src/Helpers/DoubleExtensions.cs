namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
  /// <summary>
  /// Double extensions methods.
  /// </summary>
  internal static class DoubleExtensions
  {
    /// <summary>
    /// Validates if a <see langword="double"/> value is number.
    /// </summary>
    /// <param name="element">The <see langword="double"/> value to check</param>
    /// <returns>If <paramref name="element"/> is not infinity or not a number (NaN), then it returns <see langword="True"/>, otherwise it returns <see langword="False"/></returns>
    internal static bool IsNumber(this double element)
    {
      // NaN and both infinities return false. Every finite value, including zero and negatives,
      // returns true.
      return !double.IsNaN(element) && !double.IsInfinity(element);
    }
  }
}
