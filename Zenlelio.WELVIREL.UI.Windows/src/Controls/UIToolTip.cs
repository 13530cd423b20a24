/*
 * A tooltip that closes whenever it is unloaded. Dispose stops listening for unload and closes the
 * tooltip on its dispatcher thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  [TemplatePart(Name = TextBlockName, Type = typeof(UITextBlock))]
  public class UIToolTip : ToolTip, IDisposable
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string TextBlockName = "PART_TextBlock";

    public enum LayerDefault
    {
      BgFill,
      BgStroke,
      Txt
    }

    static UIToolTip()
    {
      // Overriding for DependencyObject reaches every element type, so once this class is first
      // used, every tooltip stays open up to int.MaxValue milliseconds.
      ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(int.MaxValue));
    }

    public UIToolTip()
    {
      Unloaded += OnUnloaded;
    }

    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
      IsOpen = false;
    }

    public void Dispose()
    {
      Dispatcher?.Invoke(() =>
      {
        Unloaded -= OnUnloaded;

        OnUnloaded(this, null);
      });
    }
  }
}
