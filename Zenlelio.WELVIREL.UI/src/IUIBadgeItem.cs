/*
 * An item that shows a badge, with its text and WPF visibility.
 */
using System.Windows;

namespace Zenlelio.WELVIREL.UI
{
  public interface IUIBadgeItem
  {
    string BadgeText { get; }
    Visibility BadgeVisibility { get; }
  }
}
