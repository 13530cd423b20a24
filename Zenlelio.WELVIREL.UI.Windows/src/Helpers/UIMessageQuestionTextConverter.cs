/*
 * Builds the prompt line of a message box from a question text and its notification buttons. A
 * non-blank text wins. Otherwise, with one button, the prompt asks the user to press that button,
 * naming it by its instruction or by the localized label of its standard type. With several
 * buttons, it uses a generic what-to-do prompt. A singleton converter returned from ProvideValue
 * does the work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Properties;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
  /// <summary>
  /// Multi value converter that sets the question text corresponding to the <see cref="UIMessageBox"/>
  /// depending on whether a question text or custom buttons were set.
  /// </summary>
  internal class UIMessageQuestionTextConverter : MarkupExtension
  {
    /// <summary>
    /// Created on the first ProvideValue call and shared by all uses; Converter holds no fields.
    /// </summary>
    private static Converter _Converter;

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return _Converter ?? (_Converter = new Converter());
    }

    /// <summary>
    /// Required since UIMessageQuestionTextConverter inherits from <see cref="MarkupExtension"/>.
    /// If not here this constructor will be made automatically since it's a derived class.
    /// </summary>
    public UIMessageQuestionTextConverter()
    {
    }

    private class Converter : IMultiValueConverter
    {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        // Exactly two values are required; an unset source at either index leaves the target
        // untouched.
        if (values == null || values.Length != 2
            || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
        {
          return Binding.DoNothing;
        }
        // values[0] must be a string or null, and values[1] a non-null sequence of buttons, copied
        // to a list so it is enumerated once and can be indexed.
        var finalText = (string)values[0];
        var customButtons = ((IEnumerable<IUINotificationButton>)values[1]).ToList();
          // With no buttons, a blank text is returned unchanged, which may be null or whitespace.
          if (string.IsNullOrWhiteSpace(finalText) && customButtons.Any())
          {
              if (customButtons.Count == 1)
              {
                  // A button's own instruction takes precedence over the label of its type.
                  if (string.IsNullOrWhiteSpace(customButtons[0].Instruction) )
                  {
                      var maybeTypedButton = customButtons[0] as IUIMessageBoxButton;
                      // A button that is not an IUIMessageBoxButton is treated as CUSTOME; that
                      // and any type without a case below leave textButton empty, so the prompt
                      // gets an empty name.
                      var uiMessageButton = maybeTypedButton?.Type ?? EUIMessageBoxButton.CUSTOME;

                      string textButton = string.Empty;
                      switch (uiMessageButton)
                      {
                          case EUIMessageBoxButton.CANCEL:
                              textButton = Resources.UIMessageBoxButtonCancel;
                              break;
                          case EUIMessageBoxButton.CLOSE:
                              textButton = Resources.UIMessageBoxButtonClose;
                              break;
                          case EUIMessageBoxButton.NO:
                              textButton = Resources.UIMessageBoxButtonNo;
                              break;
                          case EUIMessageBoxButton.OK:
                              textButton = Resources.UIMessageBoxButtonOk;
                              break;
                          case EUIMessageBoxButton.RETRY:
                              textButton = Resources.UIMessageBoxButtonRetry;
                              break;
                          case EUIMessageBoxButton.YES:
                              textButton = Resources.UIMessageBoxButtonYes;
                              break;
                      }

                      // Example: a single OK button with no instruction formats
                      // UIMessageBoxPressToContinue with the UIMessageBoxButtonOk resource as its
                      // argument.
                      finalText = string.Format(CultureInfo.CurrentCulture, Resources.UIMessageBoxPressToContinue, textButton);
                  }
                  else
                  {
                      finalText = string.Format(CultureInfo.CurrentCulture, Resources.UIMessageBoxPressToContinue, customButtons[0].Instruction);
                  }
              }
              else
              {
                  // Two or more buttons ignore their instructions and types.
                  finalText = Resources.UIMessageBoxWantToDo;
              }
          }

          return finalText;
      }

      /// <summary>
      /// Binding back throws, so the converter only supports one-way bindings.
      /// </summary>
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }
  }
}
