/*
 * A ribbon bar group that adds an icon, a header text and a selection flag, each held as a
 * dependency property. Changing the icon invalidates measure, while changing the header or the
 * selection invalidates only arrange. The static constructor keys the default style to this type.
 * Through IUIIconItem, the icon is exposed as its Reference when that is an Enum, and as null
 * otherwise or when no icon is set.
 */
using System;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIRibbonBarTopLevelGroup
        : UIRibbonBarGroup,
        IUIIconItem
    {
        #region public dependency properties
        /// <summary>
        /// The default is null, and AffectsMeasure makes a new icon trigger a fresh measure pass
        /// for the group.
        /// </summary>
        public static readonly DependencyProperty IconProperty
            = DependencyProperty.Register(
                "Icon",
                typeof(UIIconBase),
                typeof(UIRibbonBarTopLevelGroup),
                 new FrameworkPropertyMetadata(
                     null,
                     FrameworkPropertyMetadataOptions.AffectsMeasure));

        public UIIconBase Icon
        {
            get => (UIIconBase)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// The default is null; AffectsArrange reruns arrange only, so this metadata does not cause
        /// a new measure pass.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty
            = DependencyProperty.Register(
                "Header",
                typeof(string),
                typeof(UIRibbonBarTopLevelGroup),
                 new FrameworkPropertyMetadata(
                     null,
                     FrameworkPropertyMetadataOptions.AffectsArrange));

        public string Header { get => (string)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        #endregion public dependency properties

        #region constructor

        /// <summary>
        /// Initializes the <see cref="UIRibbonBarTopLevelGroup"/> type.
        /// </summary>
        static UIRibbonBarTopLevelGroup()
        {
            // Without this override, the theme would apply the inherited UIRibbonBarGroup style
            // instead of one keyed to this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIRibbonBarTopLevelGroup),
                new FrameworkPropertyMetadata(typeof(UIRibbonBarTopLevelGroup)));
        }

        #endregion constructor

        #region public IUIItemImage implementation

        /// <summary>
        /// Backing field for <see cref="IsSelected"/>
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty
            = DependencyProperty.Register(
                "IsSelected",
                typeof(Boolean),
                typeof(UIRibbonBarTopLevelGroup),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The default is false, and each change invalidates arrange.
        /// </summary>
        public bool IsSelected { get => (Boolean)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }


        /// <summary>
        /// Gets the enumeration reference of the <see cref="Icon"/>.
        /// See <see cref="IUIIconItem.Icon"/>.
        /// </summary>
        Enum IUIIconItem.Icon => Icon?.Reference as Enum;
        #endregion public IUIItemImage implementation
    }
}
