/*
 * Defines the header-related dependency properties of the area and the converter that turns a
 * layout area value into the layout area reported for the area's items. Header is a string whose
 * change affects arrange, and HeaderBackground is a brush that defaults to Transparent and affects
 * render. UIArea.Initialize binds the items control's UISettings.LayoutArea to the area's own
 * value through one lazily created instance of the converter. The converter asks the derived
 * control, via GetItemsLayoutArea, for the items' area, then merges any extra flags passed as the
 * converter parameter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    partial class UIArea
    {
        #region DEFINITIONS
        /// <summary>
        /// Defines the available brush keys.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerUIAreaDefault
        {
            BgFill,
            BgStroke,
            HeaderBgFill,
            Txt
        }
        #endregion
        #region ATTACHED PROPERTIES
        /// <summary>
        /// Identifies the dependency property Header.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            name: nameof(Header),
            propertyType: typeof(string),
            ownerType: typeof(UIArea),
            typeMetadata: new FrameworkPropertyMetadata(
                defaultValue: null,
                flags: FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// Identifies the dependency property HeaderBackground.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(
            name: nameof(HeaderBackground),
            propertyType: typeof(Brush),
            ownerType: typeof(UIArea),
            typeMetadata: new FrameworkPropertyMetadata(
                defaultValue: Brushes.Transparent,
                flags: FrameworkPropertyMetadataOptions.AffectsRender));
        #endregion
        #region LOCAL TYPES
        /// <summary>
        /// Holds the owning area so that each conversion is answered by that area's
        /// GetItemsLayoutArea override.
        /// </summary>
        private class LayoutAreaConverterInt : IValueConverter
        {
            private readonly UIArea _Parent;

            public LayoutAreaConverterInt(UIArea parent)
            {
                _Parent = parent;
            }

            #region Implementation of IValueConverter

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                EUILayoutAreaType val;

                // Any value that is not an EUILayoutAreaType returns Binding.DoNothing, so the
                // target keeps its current layout area instead of receiving a wrong type.
                if (value != DependencyProperty.UnsetValue && value is EUILayoutAreaType)
                {
                    val = (EUILayoutAreaType)value;
                }
                else
                {
                    return Binding.DoNothing;
                }

                EUILayoutAreaType item = _Parent.GetItemsLayoutArea(val);

                // The parameter is optional: the binding in UIArea.Initialize passes none, so the
                // result is just the parent's answer, while template bindings can add flags that
                // are OR-ed onto it.
                if (parameter is EUILayoutAreaType)
                {
                    var extraFlags = (EUILayoutAreaType)parameter;

                    item |= extraFlags;
                }

                return item;
            }

            /// <summary>
            /// Only one-way use is supported; every binding that uses this converter must be
            /// OneWay, since writing back always throws.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
        #endregion
    }
}
