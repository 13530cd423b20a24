using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    ///     Extends the <see cref="MultiBinding" /> and enables binding to the
    ///     multiple ui icon scenarios:
    ///     - Enum To UIIcon
    ///     - string
    ///     - System.Enum To UIIcon
    ///     - UIIcon
    /// </summary>
    [ContentProperty("")]
    public class UIIconMultiBinding : MultiBinding
    {
        /// <summary>
        ///     Creates a new instance of <see cref="UIIconMultiBinding" />.
        /// </summary>
        public UIIconMultiBinding()
        {
            // The base holds the icon wrapper, and the new Converter property holds the user's
            // converter.
            Converter = null;
            base.Converter = new EnumToUIIconConverter(this);
        }

        #region hidden members from base
        /// <summary>
        ///     Gets or sets a user-defined converter that participates in the data binding.
        /// </summary>
        public new IMultiValueConverter Converter { get; set; }
        #endregion

        private class EnumToUIIconConverter : IMultiValueConverter
        {
            private readonly UIIconMultiBinding _Parent;

            public EnumToUIIconConverter(UIIconMultiBinding parent)
            {
                _Parent = parent;
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Without a user converter there is no single value to turn into an icon, so the
                // target stays as it is.
                if (_Parent.Converter == null)
                {
                    return Binding.DoNothing;
                }

                var tmp = _Parent.Converter.Convert(values, targetType, parameter, culture);

                if (tmp == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }

                if (tmp is UIIconBase uiIcon)
                {
                    return uiIcon;
                }

                if (tmp is Enum enumIcon)
                {
                    return UIIconBase.Create(enumIcon);
                }

                // The result is parsed as text. A result that is not a string is passed as null.
                return UIIconBase.Parse(tmp as string);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                CultureInfo culture)
            {
                // Icons cannot be split back into several source values.
                throw new NotSupportedException();
            }
        }
    }
}
