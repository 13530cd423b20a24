using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a UIGuideGroup that displays guide items in an expandable panel.
    /// </summary>
    public class UIGuideGroup : Control
    {
        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Txt,
            ItemStateRequired,
            ItemStateOptional,
            ItemStateCompleted,
            ItemsStateTxt
        }

        public enum Spacing
        {
            Margin,
            Padding,
            Height
        }

        /// <summary>
        /// This is shared by all groups; the converter holds no state.
        /// </summary>
        public static IMultiValueConverter IndexConverter { get; } = new IndexConverterInt();
        private class IndexConverterInt : IMultiValueConverter
        {
            public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (values == null || values.Length < 2)
                {
                    // Fewer than two values leaves the target unchanged.
                    return Binding.DoNothing;
                }

                IUIGuideGroupItem item = values[0] as IUIGuideGroupItem;
                IEnumerable<IUIGuideGroupItem> items = values[1] as IEnumerable<IUIGuideGroupItem>;

                if (item == null || items == null)
                {
                    // An empty string blanks the number while the item or list is missing.
                    return string.Empty;
                }

                // The number is the item's 1-based position, found by reference. For items A, B, C
                // and item C, two items come before it, giving "3". An item not in the list gets
                // the list count plus one.
                return (items.TakeWhile(i => !ReferenceEquals(i, item)).Count() + 1).ToString();
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // The step number is display only and never goes back to the source.
                throw new NotSupportedException();
            }
        }
		/// <summary>
		/// This is shared by all groups; every Convert call writes to whichever item it is given.
		/// </summary>
		public static IMultiValueConverter HighlightedConverter { get; } = new HighlightedConverterInt();
		private class HighlightedConverterInt : IMultiValueConverter
		{
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Without an item, enough values or a bool second value (an unresolved source
                // gives the unset value) the target is left unchanged.
                if(values == null || values.Length < 2 || !(values[0] is IUIGuideGroupItem item) || !(values[1] is bool))
                {
                    return Binding.DoNothing;
                }
                var highlighted = (bool)values[1];
                // Writes the highlight onto the item as a side effect and returns the same value,
                // so the bound target and the item agree.
                return item.IsHighlighted = highlighted;
			}

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // Highlighting flows only from the bindings to the item.
                throw new NotSupportedException();
            }
        }

        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="P:ClickCommand"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(ICommand<IUIGuideGroupItem>), typeof(UIGuideGroup), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the click command.
        /// </summary>
        public ICommand<IUIGuideGroupItem> ClickCommand
        {
            get
            {
                return (ICommand<IUIGuideGroupItem>)GetValue(ClickCommandProperty);
            }

            set
            {
                SetValue(ClickCommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="P:ExpanderState"/> dependency property. 
        /// </summary>
        /// <remarks>Default value is the default value of <see cref="T:Zenlelio.WELVIREL.UI.Enumerations.EUICollapsibleAreaExpanderState"/>.</remarks>
        public static readonly DependencyProperty ExpanderStateProperty = DependencyProperty.Register("ExpanderState", typeof(EUICollapsibleAreaExpanderState), typeof(UIGuideGroup), new PropertyMetadata(default(EUICollapsibleAreaExpanderState)));

        /// <summary>
        /// Gets or sets the expander state.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets the expander state")]
        public EUICollapsibleAreaExpanderState ExpanderState
        {
            get
            {
                return (EUICollapsibleAreaExpanderState)GetValue(ExpanderStateProperty);
            }

            set
            {
                SetValue(ExpanderStateProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="P:IsExpanded"/> dependency property. 
        /// </summary>
        /// <remarks>Default value is <see langword="false"/>.</remarks>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(UIGuideGroup), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets a value that indicates whether the control is expanded or not.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets a value that indicates whether the control is expanded or not")]
        public bool IsExpanded
        {
            get
            {
                return (bool)GetValue(IsExpandedProperty);
            }

            set
            {
                SetValue(IsExpandedProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="P:ItemsSource"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<IUIGuideGroupItem>), typeof(UIGuideGroup), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("UIGuideGroup items.")]
        public IEnumerable<IUIGuideGroupItem> ItemsSource
        {
            get
            {
                return (IEnumerable<IUIGuideGroupItem>)GetValue(ItemsSourceProperty);
            }

            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }


        #endregion
    }
}
