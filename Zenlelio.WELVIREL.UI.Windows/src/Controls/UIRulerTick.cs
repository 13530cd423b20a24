/*
 * Draws one ruler tick whose Height follows its TickKind, with the height read from
 * application-level resources. The height is refreshed whenever TickKind changes and when the
 * template is applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    internal class UIRulerTick : Control
    {
        internal enum EUIRulerTickKind
        {
            Border,
            Small,
            Medium,
            Large
        }

        static UIRulerTick()
        {
            // The default kind is Border, so a tick created without setting TickKind gets the
            // Border height.
            TickKindProperty = DependencyProperty.Register("TickKind", typeof(EUIRulerTickKind), typeof(UIRulerTick), new PropertyMetadata(EUIRulerTickKind.Border, (d, e) => ((UIRulerTick)d).UpdateHeight()));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIRulerTick),
                        new FrameworkPropertyMetadata(typeof(UIRulerTick)));
        }

        public static readonly DependencyProperty TickKindProperty;
        public UIRulerTick.EUIRulerTickKind TickKind
        {
            get { return (EUIRulerTickKind)GetValue(TickKindProperty); }
            set { SetValue(TickKindProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateHeight();
        }

        /// <summary>
        /// Border and any unlisted kind read UIRulerTickSizeBorder, and Large reads
        /// UIRulerTickSizeLarge. Medium and Small both read UIRulerTickSizeSmall. The resource must
        /// exist in Application.Current.Resources as a boxed double, or the unboxing cast throws.
        /// </summary>
        internal static double GetRulerTickHeight(EUIRulerTickKind tickKind)
        {
            var s = "UIRulerTickSizeBorder";
            switch (tickKind)
            {
                case EUIRulerTickKind.Border:
                    break;
                case EUIRulerTickKind.Large:
                    s = "UIRulerTickSizeLarge";
                    break;
                case EUIRulerTickKind.Medium:
                    s = "UIRulerTickSizeSmall";
                    break;
                case EUIRulerTickKind.Small:
                    s = "UIRulerTickSizeSmall";
                    break;
                default:
                    break;
            }
            return (double)Application.Current.Resources[s];
        }

        private void UpdateHeight()
        {
            Height = GetRulerTickHeight(TickKind);
        }
    }
}
