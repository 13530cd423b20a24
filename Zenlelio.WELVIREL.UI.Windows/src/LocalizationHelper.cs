/*
 * A XAML markup extension that supplies a one-way value converter for button captions. A
 * message-box button with a blank Instruction gets the localized resource text for its button
 * type. Any other value shows its Instruction if it is a notification button, or null if not.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows
{
#region LocalizationHelper class
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class LocalizationHelper : System.Windows.Markup.MarkupExtension
  {
    public override Object ProvideValue(IServiceProvider serviceProvider)
    {
      // One Converter is created on first use and kept in a static field, so every XAML use shares
      // the same instance.
      return _Converter ?? (_Converter = new Converter());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {
      public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
      {
        // Whitespace-only Instruction counts as blank, so a button with only spaces still gets the
        // localized caption.
        if(value is IUIMessageBoxButton button && String.IsNullOrWhiteSpace(button.Instruction)) switch(button.Type)
        {
        case EUIMessageBoxButton.CANCEL:
          return Properties.Resources.UIMessageBoxButtonCancel;
        case EUIMessageBoxButton.CLOSE:
          return Properties.Resources.UIMessageBoxButtonClose;
        case EUIMessageBoxButton.NO:
          return Properties.Resources.UIMessageBoxButtonNo;
        case EUIMessageBoxButton.OK:
          return Properties.Resources.UIMessageBoxButtonOk;
        case EUIMessageBoxButton.RETRY:
          return Properties.Resources.UIMessageBoxButtonRetry;
        case EUIMessageBoxButton.YES:
          return Properties.Resources.UIMessageBoxButtonYes;
        }
        // Reached for non-button values, buttons with their own Instruction, and button types not
        // listed above.
        return ( value as IUINotificationButton )?.Instruction;
      }

      public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
      {
        // Conversion is one-way; a binding that writes back throws here.
        throw new NotSupportedException();
      }
    }

    static Converter _Converter;
  }
 #endregion
}
