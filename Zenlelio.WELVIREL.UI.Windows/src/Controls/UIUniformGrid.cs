/*
 * Keeps a uniform grid to one row and sets its Width to ColumnWidth times the number of children,
 * recomputing this at construction and after each render size change.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)"), EditorBrowsable(EditorBrowsableState.Never)]
	public class UIUniformGrid : UniformGrid
    {
        public UIUniformGrid()
        {
            InitializeRowCountAndWidth();
        }

        #region Properties

        /// <summary>
        /// Predefined ColumnWidth DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty = DependencyProperty.RegisterAttached("ColumnWidth", typeof(double), typeof(UIUniformGrid), new FrameworkPropertyMetadata(350.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        [Category("UI"), Description("Gets or sets the predefinition Column Width property")]
		public double ColumnWidth
        {
            get
            {
                return (double)GetValue(ColumnWidthProperty);
            }
            set
            {
                SetValue(ColumnWidthProperty, value);
            }
        }
        #endregion

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			// Example: with the default ColumnWidth of 350 and three children, Width becomes 1050.
			// Setting Width explicitly fixes the grid's size instead of letting it follow its
			// container.
			InitializeRowCountAndWidth();
		}

        private void InitializeRowCountAndWidth()
        {
            Rows = 1;
            Width = ColumnWidth * Children.Count;
        }
	}
}
