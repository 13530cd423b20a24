using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// This class is a <see cref="UniformGrid" /> that can contain a max number of items as specified by the
    /// MaxItems property. Any items beyond that limit will not be rendered.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UIMaxItemsUniformGrid : UniformGrid
    {
        #region Fields
        /// <summary>
        /// Backing store for the MaxItems dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxItemsProperty =
            DependencyProperty.Register("MaxItems", typeof(int), typeof(UIMaxItemsUniformGrid),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure));
        #endregion

        #region Properties
        /// <summary>
        /// The maximum number of items that will be rendered in the <see cref="UIMaxItemsUniformGrid" />, or -1 for
        /// unlimited.
        /// </summary>
        public int MaxItems
        {
            get => (int) GetValue(MaxItemsProperty);

            set => SetValue(MaxItemsProperty, value);
        }
        #endregion

        #region Methods
        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            // The base grid has already measured every child before Visibility is changed here, so
            // a hidden item can still hold a cell in this pass.
            var result = base.MeasureOverride(constraint);

            for (int i = 0; i < Children.Count; i++)
            {
                // A negative MaxItems keeps every child visible; zero collapses them all. Because
                // MaxItems affects measure, changing it runs this loop again.
                Children[i].Visibility = i < MaxItems || MaxItems < 0 ? Visibility.Visible : Visibility.Collapsed;
            }
                
            return result;
        }
        #endregion
    }
}
