/*
 * Lays out a row of ruler tick controls in the templated Canvas named PART_IndicatorPanel, spaced
 * from the control's Width and marked according to Step. Loading, template application, resizing
 * and Step changes all call UpdateView, which does nothing until the template has supplied the
 * Canvas. The first pass creates up to 21 ticks. Later passes keep that set of children and only
 * reassign their kinds and positions. Both orientations place ticks through Canvas.Left:
 * horizontal runs leftwards from the right edge, and vertical runs rightwards from zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;
namespace Zenlelio.WELVIREL.UI.Windows.Controls {
    [TemplatePart( Name = _INDICATOR_PANEL_TEMPLATE_NAME, Type = typeof( Canvas ) )]
    internal class UIRulerStep : Control {
        static UIRulerStep() {
            // Step defaults to 1, and any change lays the ticks out again. GetTickKind accepts
            // only 1, 2 or 5.
            StepProperty = DependencyProperty.Register( "Step", typeof( int ), typeof( UIRulerStep ), new PropertyMetadata( 1, ( d, e ) => ((UIRulerStep)d).UpdateView() ) );
            DefaultStyleKeyProperty.OverrideMetadata( typeof( UIRulerStep ), new FrameworkPropertyMetadata( typeof( UIRulerStep ) ) );
        }
        /// <summary>
        /// Orientation is fixed for the control's lifetime, and Loaded triggers another layout
        /// pass.
        /// </summary>
        public UIRulerStep( Orientation orientation ) {
            _Orientation = orientation;
            Loaded += OnLoaded;
        }
        public static readonly DependencyProperty StepProperty;
        public int Step {
            get { return (int)GetValue( StepProperty ); }
            set { SetValue( StepProperty, value ); }
        }
        private void OnLoaded( object sender, RoutedEventArgs e ) {
            UpdateView();
        }
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // A missing or wrongly typed PART_IndicatorPanel raises an exception here, so
            // _IndicatorPanel is never left null after a template is applied.
            _IndicatorPanel = this.GetTemplateChildOrThrow<Canvas>( _INDICATOR_PANEL_TEMPLATE_NAME );

            UpdateView();
        }

        protected override void OnRenderSizeChanged( SizeChangedInfo sizeInfo ) {
            base.OnRenderSizeChanged( sizeInfo );
            UpdateView();
        }

        private T GetTemplateChildOrThrow<T>( string controlName ) where T : DependencyObject {
            if ( !(GetTemplateChild( controlName ) is T control) ) {
                throw UIExceptions.ThrowUITemplateKeyException( controlName, typeof( T ) );
            }
            return control;
        }

        /// <summary>
        /// Tick children are created only once, so the number of ticks chosen at the first layout
        /// stays the same even if Width changes later.
        /// </summary>
        private void UpdateView() {
            if ( _IndicatorPanel is null ) {
                return;
            }

            if ( _IndicatorPanel.Children.Count == 0 ) {
                GenerateItems();
            }
            else {
                UpdateItems();
            }
        }

        private void GenerateItems() {
            _IndicatorPanel.Children.Clear();

            var tickDelta = CalculateTickPositionDelta();
            var leftValue = GetStartOffset();
            // The horizontal run stops once a tick would sit at or left of offset 1. The vertical
            // run stops once less than one spacing remains before Width.
            Func<double, bool> IsMaxValue = _Orientation == Orientation.Horizontal
                                         ? ( ( offset ) => offset <= 1.0 )
                                         : ( ( offset ) => offset >= ( Width - Math.Abs( tickDelta ) ) );

            for ( var index = 0; index < _TICK_COUNT; index++ ) {
                if ( IsMaxValue( leftValue ) ) {
                    break;
                }
                AddTick( GetTickKind( index ), leftValue );
                leftValue -= tickDelta;
            }
        }

        private void AddTick( UIRulerTick.EUIRulerTickKind tickKind, double xOffset ) {
            var tick = new UIRulerTick() { TickKind = tickKind };
            _IndicatorPanel.Children.Add( tick );
            UpdateTickPosition( tick, xOffset );
        }

        private double CalculateTickPositionDelta() {
            // The spacing is Width/21 stretched by a further 1/21, e.g. Width 210 gives 10 + 10/21
            // ≈ 10.48. It is negated for vertical, so subtracting it in the loops moves offsets
            // upward from 0. Width is the set Width, not ActualWidth.
            double result = Width / _TICK_COUNT;
            result += result / _TICK_COUNT;
            result *= _Orientation == Orientation.Horizontal ? 1 : -1;
            return result;
        }

        private void UpdateItems() {
            var tickDelta = CalculateTickPositionDelta();
            var leftValue = GetStartOffset();

            // The index decides both the kind and the offset of every child, so a child that is
            // not a tick is skipped but still uses up a slot.
            for ( var index = 0; index < _IndicatorPanel.Children.Count; index++ ) {
                var tick = _IndicatorPanel.Children[index] as UIRulerTick;
                if ( !(tick is null) ) {
                    tick.TickKind = GetTickKind( index );
                    UpdateTickPosition( tick, leftValue );
                }

                leftValue -= tickDelta;
            }
        }

        private double GetStartOffset() {
            return _Orientation == Orientation.Horizontal
                ? Width - 1
                : 0.0;
        }

        private void UpdateTickPosition( UIRulerTick tick, double x ) {
            tick.SetValue( Canvas.LeftProperty, x );
            // Every tick gets the same Bottom value: half of the scaled ActualHeight minus the
            // Border tick height. For example, 30 and 10 give 10, so ticks of every kind rise from
            // one shared baseline.
            var y = ( 0.5 * ( ScaleHelper.ScaleYValue(this, ActualHeight) - UIRulerTick.GetRulerTickHeight( UIRulerTick.EUIRulerTickKind.Border ) ) );
            tick.SetValue( Canvas.BottomProperty, y );
        }

        private UIRulerTick.EUIRulerTickKind GetTickKind( int tickIndex ) {
            // Indices 0 and 20 are the two ends. Step 1 marks 10 Large, other even indices Medium
            // and odd indices Small. Step 2 marks 4, 8, 12 and 16 Large, other even indices Medium
            // and odd indices Small. Step 5 marks 10 Large, 5 and 15 Medium and the rest Small.
            if ( tickIndex == 0 || tickIndex == 20 ) {
                return UIRulerTick.EUIRulerTickKind.Border;
            }

            switch ( Step ) {
            case 1:
                if ( tickIndex == 10 ) {
                    return UIRulerTick.EUIRulerTickKind.Large;
                }
                return tickIndex % 2 == 0
                    ? UIRulerTick.EUIRulerTickKind.Medium
                    : UIRulerTick.EUIRulerTickKind.Small;

            case 2:
                if ( tickIndex > 0 && tickIndex % 4 == 0 ) {
                    return UIRulerTick.EUIRulerTickKind.Large;
                }
                return tickIndex % 2 == 0
                    ? UIRulerTick.EUIRulerTickKind.Medium
                    : UIRulerTick.EUIRulerTickKind.Small;

            case 5:
                if ( tickIndex == 10 ) {
                    return UIRulerTick.EUIRulerTickKind.Large;
                }
                return tickIndex > 0 && tickIndex % 5 == 0
                    ? UIRulerTick.EUIRulerTickKind.Medium
                    : UIRulerTick.EUIRulerTickKind.Small;
            }

            // Any Step value other than 1, 2 or 5 lands here.
            throw new NotSupportedException();
        }

        private const string _INDICATOR_PANEL_TEMPLATE_NAME = "PART_IndicatorPanel";
        /// <summary>
        /// Gives indices 0 to 20, which match the Border cases in GetTickKind.
        /// </summary>
        private const int _TICK_COUNT = 21;

        private readonly Orientation _Orientation;

        private Canvas _IndicatorPanel;
    }
}
