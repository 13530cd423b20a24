/*
 * Delegates all icon rendering and saving to another icon built from the enum value in BasedOn, so
 * this icon looks and saves exactly like that one. The built icon is cached in _BasedOnIcon and
 * rebuilt on access whenever it no longer matches BasedOn. When no icon is built, the rendering
 * methods return null, the save methods return false and IdealSizes is empty. Equality compares
 * the Reference values of two aliases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>Represents a <see cref="UIIconBase"/> whose implementation will be deferred to the resolution of the value of <see cref="BasedOn"/> instead</summary>
    [ContentProperty(nameof(BasedOn))]
    [DefaultProperty(nameof(BasedOn))]
    public sealed class UIIconAlias : UIIconBase, IEquatable<UIIconAlias>
    {
        #region Fields

        /// <summary>
        /// Cache filled and replaced only by the BasedOnIcon getter; read it through that getter so
        /// it stays in step with BasedOn.
        /// </summary>
        private UIIconBase _BasedOnIcon;

        #endregion

        #region Properties

        /// <summary>Enum literal to copy/reference, i.e. a supported <see cref="EUIIconAlias"/>, <see cref="EUIIcon"/> or <see cref="EUIStatusIcon"/></summary>
        public Enum BasedOn { get; set; }

        /// <inheritdoc/>
        public override IReadOnlyList<Size> IdealSizes => BasedOnIcon?.IdealSizes ?? new List<Size>();

        private UIIconBase BasedOnIcon
        {
            get
            {
                // The icon is rebuilt when nothing is cached yet or when the cached icon's
                // Reference no longer equals BasedOn. For example, after BasedOn is changed from
                // one enum literal to another, the next access creates a new icon, while repeated
                // calls with BasedOn unchanged reuse the same instance.
                if (_BasedOnIcon == null || !Equals(_BasedOnIcon.Reference, BasedOn))
                {
                    _BasedOnIcon = Create(BasedOn);
                }

                return _BasedOnIcon;
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override Brush GetBrush (Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = EUIColorScheme.Standard)
        {
            // A null resolved icon propagates as a null brush, and GetVisual and GetBitmapSource
            // follow the same rule.
            return BasedOnIcon?.GetBrush(size, layers, colorScheme);
        }

        /// <inheritdoc/>
        public override Visual GetVisual (Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = EUIColorScheme.Standard)
        {
            return BasedOnIcon?.GetVisual(size, layers, colorScheme);
        }

        /// <inheritdoc/>
        public override BitmapSource GetBitmapSource (Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = EUIColorScheme.Standard)
        {
            return BasedOnIcon?.GetBitmapSource(size, layers, colorScheme);
        }

        /// <inheritdoc/>
        public override bool SaveAsPng (Stream stream, Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers)
        {
            // With no resolved icon there is nothing to write, so this reports false instead of
            // throwing; SaveAsSvg does the same.
            return BasedOnIcon?.SaveAsPng(stream, size, layers) ?? false;
        }

        /// <inheritdoc/>
        public override bool SaveAsSvg (Stream stream, Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers)
        {
            return BasedOnIcon?.SaveAsSvg(stream, size, layers) ?? false;
        }

        #region IEquatable

        /// <inheritdoc/>
        public bool Equals (UIIconAlias other)
        {
            // Two aliases are equal when their Reference values are equal by object.Equals, even
            // if they are different instances.
            return (UIIconBase) other != null && object.Equals(Reference, other.Reference);
        }

        /// <inheritdoc/>
        public override bool Equals (UIIconBase other)
        {
            return Equals(other as UIIconAlias);
        }

        /// <inheritdoc/>
        public override bool Equals (object obj)
        {
            return Equals(obj as UIIconAlias);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #endregion
    }
}
