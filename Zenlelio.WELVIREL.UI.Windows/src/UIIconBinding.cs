using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    ///     Extends the <see cref="Binding" /> and enables binding to the
    ///     multiple ui icon scenarios:
    ///     - Enum To UIIcon
    ///     - string
    ///     - System.Enum To UIIcon
    ///     - UIIcon
    /// </summary>
    public class UIIconBinding : Binding
    {
        /// <summary>
        ///     Creates a new instance of <see cref="UIIconBinding" />.
        /// </summary>
        public UIIconBinding()
        {
            // Resets the hidden Converter so a user converter must be set on purpose. The wrapper
            // set on the base then does the icon conversion.
            Converter = null;
            base.Converter = new EnumToUIIconConverter(this);
        }

        /// <summary>
        ///     Creates a new instance of <see cref="UIIconBinding" />.
        /// </summary>
        public UIIconBinding(object parameter) : base(parameter as string)
        {
            Converter = null;
            base.Converter = new EnumToUIIconConverter(this);
            // A string is a binding path. Any other object, such as an enum icon, becomes the
            // Source and the binding has no path.
            if (!(parameter is string))
            {
                Source = parameter;
            }
        }

        #region hidden members from base
        /// <summary>
        ///     Gets or sets a user-defined converter that participates in the data binding.
        /// </summary>
        public new IValueConverter Converter { get; set; }
        #endregion

        private class EnumToUIIconConverter : IValueConverter
        {
            private readonly UIIconBinding _Parent;

            public EnumToUIIconConverter(UIIconBinding parent)
            {
                _Parent = parent;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A user converter runs first, and its result is then turned into an icon.
                if (_Parent.Converter != null)
                {
                    value = _Parent.Converter.Convert(value, targetType, parameter, culture);
                }

                if (value == DependencyProperty.UnsetValue)
                {
                    // DoNothing leaves the target value as it is.
                    return DoNothing;
                }

                if (value is UIIconBase uiIcon)
                {
                    return uiIcon;
                }

                if (value is Enum enumIcon)
                {
                    return UIIconBase.Create(enumIcon);
                }

                // Anything that is neither an icon nor an enum is parsed as text. Values that are
                // not strings reach Parse as null.
                return UIIconBase.Parse(value as string);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only values that implement IUIObjectReference are converted back.
                if (value == DependencyProperty.UnsetValue || !(value is IUIObjectReference))
                {
                    return DoNothing;
                }

                if (targetType == typeof(UIIconBase))
                {
                    return value;
                }

                // The cast assumes that every IUIObjectReference reaching here is a UIIconBase.
                value = ((UIIconBase) value).Reference;
                if (_Parent.Converter != null)
                {
                    value = _Parent.Converter.ConvertBack(value, targetType, parameter, culture);
                }

                return value;
            }
        }
    }

    /// <summary>
    ///     Please use <see cref="UIIconBinding" /> instead of this class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] // To hide something from Visual and Blend Designer.
    public class UIIconBindingAsEUIIconsInternal : UIIconBinding
    {
        /// <summary>
        ///     Creates a new instance of <see cref="UIIconBindingAsEUIIconsInternal" />.
        /// </summary>
        public UIIconBindingAsEUIIconsInternal(EUIIconsInternal iconType) : base(iconType)
        {
        }
    }
}
