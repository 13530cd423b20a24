/*
 * Declares a templated start screen control whose look comes entirely from the theme style chosen
 * by the static constructor's DefaultStyleKey override. Its state is a set of dependency
 * properties: text strings, an optional clear-recent command with a parameter, an optional header
 * image, and three item sources for the project, recent and footer areas. Two stateless
 * multi-value converters are exposed as static properties for the template to bind: one computes
 * how many rows the project tile panel needs, the other the width left for the recent items list
 * after margins and a border. TileSize and AreFooterItemsVisible cannot be set through their CLR
 * setters, which throw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Implements start screen.
    /// </summary>
    public class UIStartScreen : Control, IDisposable
    {
        #region [DependencyProperty]

        /// <summary>
        /// The command and its parameter both default to null.
        /// </summary>
        public static readonly DependencyProperty ClearRecentItemsCommandProperty = DependencyProperty.Register("ClearRecentItemsCommand", typeof(ICommand), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ClearRecentItemsCommandParameterProperty = DependencyProperty.Register("ClearRecentItemsCommandParameter", typeof(object), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty CopyrightProperty = DependencyProperty.Register("Copyright", typeof(string), typeof(UIStartScreen), new FrameworkPropertyMetadata("Copyright string", FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EmptyRecentlyUsedMessageProperty = DependencyProperty.Register("EmptyRecentlyUsedMessage", typeof(string), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// The item sources default to null and use AffectsMeasure, so assigning a different
        /// collection re-measures the control.
        /// </summary>
        public static readonly DependencyProperty FooterItemsSourceProperty = DependencyProperty.Register("FooterItemsSource", typeof(IEnumerable<IUIStartScreenItem>), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Per its description, this holds either a FrameworkElement or an image Uri, so it is
        /// typed as object to accept both.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundImageProperty = DependencyProperty.Register("HeaderBackgroundImage", typeof(object), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ProjectHeaderProperty = DependencyProperty.Register("ProjectHeader", typeof(string), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ProjectItemsSourceProperty = DependencyProperty.Register("ProjectItemsSource", typeof(IEnumerable<IUIStartScreenItem>), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty RecentItemsSourceProperty = DependencyProperty.Register("RecentItemsSource", typeof(IEnumerable<IUIStartScreenItem>), typeof(UIStartScreen), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// ShowRecentFiles and AreFooterItemsVisible use plain PropertyMetadata defaulting to true,
        /// so changing them does not by itself invalidate measure or render.
        /// </summary>
        public static readonly DependencyProperty ShowRecentFilesProperty = DependencyProperty.Register("ShowRecentFiles", typeof(bool), typeof(UIStartScreen), new PropertyMetadata(true));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(UIStartScreen), new FrameworkPropertyMetadata("Title string", FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(UIStartScreen), new FrameworkPropertyMetadata("Version string", FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Internal, defaulting to TileSize.Large; AffectsMeasure means a change re-measures the
        /// control.
        /// </summary>
        internal static readonly DependencyProperty TileSizeProperty = DependencyProperty.Register("TileSize", typeof(TileSize), typeof(UIStartScreen), new FrameworkPropertyMetadata(TileSize.Large, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty AreFooterItemsVisibleProperty = DependencyProperty.Register("AreFooterItemsVisible", typeof(bool), typeof(UIStartScreen), new PropertyMetadata(true));
        /// <summary>
        /// Each converter is created once and shared by every start screen; neither keeps state
        /// between calls.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter ProjectItemsPanelNoOfRowsConverter { get; } = new ProjectItemsPanelNoOfRows(); 
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter RecentItemsControlWidthConverter { get; } = new RecentItemsControlWidth(); 
        #endregion [DependencyProperty]

        #region .ctor, dtor
        /// <summary>
        /// Points DefaultStyleKey at this type, so the theme style for UIStartScreen, not the one
        /// for Control, supplies the template.
        /// </summary>
        static UIStartScreen()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIStartScreen), new FrameworkPropertyMetadata(typeof(UIStartScreen)));
        }

        public void Dispose()
        {
            // Dispose has no body, so calling it any number of times has no effect.
            ;
        }
        #endregion .ctor, dtor

        #region Public members

        public ICommand ClearRecentItemsCommand
        {
            get { return (ICommand)GetValue(ClearRecentItemsCommandProperty); }
            set { SetValue(ClearRecentItemsCommandProperty, value); }
        }

        public object ClearRecentItemsCommandParameter
        {
            get { return GetValue(ClearRecentItemsCommandParameterProperty); }
            set { SetValue(ClearRecentItemsCommandParameterProperty, value); }
        }

        /// <summary>
        /// Defines copyright string.
        /// </summary>
        [Category("UI")]
        [Description("Defines copyright string.")]
        public string Copyright
        {
            get { return (string)GetValue(CopyrightProperty); }
            set { SetValue(CopyrightProperty, value); }
        }

        /// <summary>
        /// Defines the UICueBar string.
        /// </summary>
        [Category("UI")]
        [Description("Defines the UICueBar string.")]
        public string EmptyRecentlyUsedMessage
        {
            get { return (string)GetValue(EmptyRecentlyUsedMessageProperty); }
            set { SetValue(EmptyRecentlyUsedMessageProperty, value); }
        }

        /// <summary>
        /// Defines items for 'Footer' area.
        /// </summary>
        [Category("UI")]
        [Description("Defines items for 'Footer' area.")]
        public IEnumerable<IUIStartScreenItem> FooterItemsSource
        {
            get { return (IEnumerable<IUIStartScreenItem>)GetValue(FooterItemsSourceProperty); }
            set { SetValue(FooterItemsSourceProperty, value); }
        }

        /// <summary>
        /// Defines header background image as any FrameworkElement or Uri of the image.
        /// </summary>
        [Category("UI")]
        [Description("Defines header background image as any FrameworkElement or Uri of the image.")]
        public object HeaderBackgroundImage
        {
            get { return GetValue(HeaderBackgroundImageProperty); }
            set { SetValue(HeaderBackgroundImageProperty, value); }
        }

        /// <summary>
        /// Defines the project string.
        /// </summary>
        [Category("UI")]
        [Description("Defines the project string.")]
        public string ProjectHeader
        {
            get { return (string)GetValue(ProjectHeaderProperty); }
            set { SetValue(ProjectHeaderProperty, value); }
        }

        /// <summary>
        /// Defines items for 'Project' area.
        /// </summary>
        [Category("UI")]
        [Description("Defines items for 'Project' area.")]
        public IEnumerable<IUIStartScreenItem> ProjectItemsSource
        {
            get { return (IEnumerable<IUIStartScreenItem>)GetValue(ProjectItemsSourceProperty); }
            set { SetValue(ProjectItemsSourceProperty, value); }
        }

        /// <summary>
        /// Defines items for 'Recent' area.
        /// </summary>
        [Category("UI")]
        [Description("Defines items for 'Recent' area.")]
        public IEnumerable<IUIStartScreenItem> RecentItemsSource
        {
            get { return (IEnumerable<IUIStartScreenItem>)GetValue(RecentItemsSourceProperty); }
            set { SetValue(RecentItemsSourceProperty, value); }
        }

        public bool ShowRecentFiles
        {
            get { return (bool)GetValue(ShowRecentFilesProperty); }
            set { SetValue(ShowRecentFilesProperty, value); }
        }

        /// <summary>
        /// Defines title string.
        /// </summary>
        [Category("UI")]
        [Description("Defines title string.")]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Defines version string.
        /// </summary>
        [Category("UI")]
        [Description("Defines version string.")]
        public string Version
        {
            get { return (string)GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }

        internal TileSize TileSize
        {
            get { return (TileSize)GetValue(TileSizeProperty); }
            // The CLR setter always throws the exception built by UIExceptions. The value can
            // still change through the dependency property itself, for example SetValue or a style
            // setter, which bypasses this wrapper.
            set { throw UIExceptions.ThrowUINotSupportedDependencyPropertySetterException("TileSizeProperty"); }
        }

        public bool AreFooterItemsVisible
        {
            get { return (bool)GetValue(AreFooterItemsVisibleProperty); }
            // Same pattern as TileSize: the getter reads the dependency property and the setter
            // always throws, while styles and bindings that target the dependency property are
            // unaffected.
            set { throw UIExceptions.ThrowUINotSupportedDependencyPropertySetterException("AreFooterItemsVisibleProperty"); }
        }

        #endregion

        #region Internal

        public enum LayerDefault
        {
            BgFill, // fill of background
            TxtMain, // main text in project/recent/footer
            TxtSub, // secondary text in project/recent/footer
            TxtClearList, // 'Clear list' text in recent items
            Icn  // icon with logo
        }

        public enum Spacing
        {
            Settings,
        }

        public enum SpacingClearButton
        {
            Margin,
        }

        public enum InfoItemSpacingTile
        {
            MarginTitle,
            MarginDescription
        }

        public enum InfoItemSpacingRecent
        {
            MarginTitle,
            MarginDescription
        }

        public enum InfoItemSpacingFooter
        {
            MarginTitle,
            MarginDescription
        }

        /// <summary>
        /// Computes the row count for the project panel. It expects six values in order: item
        /// count, items per row in landscape, items per row in portrait, width, height and an item
        /// cap. A missing or wrongly typed value returns Binding.DoNothing, which leaves the target
        /// unchanged.
        /// </summary>
        private sealed class ProjectItemsPanelNoOfRows : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length < 6 || !(values[0] is int) || !(values[1] is int) || !(values[2] is int) || !(values[3] is double) || !(values[4] is double) || !(values[5] is int))
                {
                    return Binding.DoNothing;
                }
                int noOfItems = (int)values[0];
                int numItemsLandscape = (int)values[1];
                int numItemsPortrait = (int)values[2];
                double width = (double)values[3];
                double height = (double)values[4];
                int noOfItemsThreashold = (int)values[5];
                // Items beyond the cap are not counted. Example: 10 items, cap 8, 4 per row in
                // landscape and 3 in portrait; at 1200x800 the landscape count gives ceil(8/4) = 2
                // rows, and at 800x1200 the portrait count gives ceil(8/3) = 3 rows.
                noOfItems = Math.Min(noOfItems, noOfItemsThreashold);
                // A square area, with width equal to height, counts as portrait.
                int numItemsPerRow = width <= height ? numItemsPortrait : numItemsLandscape;
                // Ceiling rounds a partly filled last row up to a full row.
                return (int)Math.Ceiling((double)noOfItems / numItemsPerRow);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // One-way only, so ConvertBack always throws.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Computes the width for the recent items list: the grandparent width minus the horizontal
        /// margins of the items control, the border and the template part, and minus the border
        /// width value. Five values are expected, and a wrong count or type returns
        /// Binding.DoNothing.
        /// </summary>
        private sealed class RecentItemsControlWidth : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length < 5 || !(values[0] is double) || !(values[1] is Thickness) || !(values[2] is double) || !(values[3] is Thickness) || !(values[4] is Thickness))
                {
                    return Binding.DoNothing;
                }
                double grandparentWidth = (double)values[0];
                Thickness itemsControlMargin = (Thickness)values[1];
                double borderWidth = (double)values[2];
                Thickness borderMargin = (Thickness)values[3];
                Thickness templatePartMargin = (Thickness)values[4];
                // Only Left and Right of each Thickness are used. Example: width 500, items
                // control margin 10/10, border margin 5/5, border width 2 and template part margin
                // 8/8 give 500 - 48 = 452.
                double width = grandparentWidth - (itemsControlMargin.Left + itemsControlMargin.Right + borderMargin.Left + borderWidth + borderMargin.Right + templatePartMargin.Left + templatePartMargin.Right);
                // Negative results are clamped to 0, because WPF rejects a negative Width.
                return width < 0 ? 0d : width;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        #endregion Internal
    }
}
