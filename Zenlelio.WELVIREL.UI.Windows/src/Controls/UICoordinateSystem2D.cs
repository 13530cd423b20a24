/*
 * Control that can sit in a toolbar as a coordinate system item. It holds the axis it belongs to
 * as a dependency property and maps the toolbar's hide flag and tooltip onto its own Visibility
 * and ToolTip.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UICoordinateSystem2D : Control, IUIToolBarCoordinateSystemItem, IUIToolBarItem, IUIHideableItem, IUIItem, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        public enum LayerDefault
        {
            AxisX,
            AxisY,
            AxisZ,
        }

        #region IUIHideableItem members

        bool IUIHideableItem.IsHidden
        {
            get
            {
                // Reports hidden for both Hidden and Collapsed. Setting true always collapses the
                // control, so it also gives up its layout space.
                return this.Visibility != Visibility.Visible;
            }
            set
            {
                this.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Dependency property that specifies which coordinate system
        /// axis this item is assigned to.
        /// </summary>
		public static readonly DependencyProperty AxisProperty =
            DependencyProperty.Register(
                name: "Axis",
                propertyType: typeof(EUICoordinateSystem2DAxis),
                ownerType: typeof(UICoordinateSystem2D),
                typeMetadata: new PropertyMetadata(EUICoordinateSystem2DAxis.X));

        /// <summary>
        /// Gets/ sets the <see cref="EUICoordinateSystem2DAxis"/> type that defines the
        /// coordinate axis this item is assigned to.
        /// </summary>
        public EUICoordinateSystem2DAxis Axis
        {
            // An unset value reads back as EUICoordinateSystem2DAxis.X, the registered default.
            get => (EUICoordinateSystem2DAxis)GetValue(AxisProperty);
            set => SetValue(AxisProperty, value);
        }

        #endregion

        #region IUIItem Wrappers

        object IUIItem.ToolTip
        {
            // Read-only view of the control's own ToolTip for IUIItem consumers.
            get => this.ToolTip;
        }

        #endregion IUIItem Wrappers
    }
}
