/*
 * Extends the WPF TabControl with a highlight rectangle that moves under the selected tab header,
 * and with left and right buttons that step the selection. Template parts are looked up in a
 * dispatcher callback queued from OnApplyTemplate. That callback binds layout area, color scheme,
 * spacing scheme and settings from the control onto the content host, wires the scroll commands
 * when their parts exist, and hooks the header panel's SizeChanged. The highlight is updated
 * through SelectItemAnimated, which selection changes, header resizes, HeaderSize changes, Loaded
 * and the end of template setup all call with an old and a new index; an old index of -1 means
 * place without animation. Tab strip placement is fixed to Top.
 */
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a UIMainTabControl object.
    /// </summary>
    public class UIMainTabControl : TabControl
    {
        #region [Type dependencies]

        #region Constants
        /// <summary>
        /// Template part names resolved in the deferred setup of OnApplyTemplate. The content host
        /// and header panel are required and throw when missing. The tab area and both scroll
        /// buttons only enable the scroll commands. The select-animation area only enables the
        /// highlight.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string _TabAreaName = "PART_TabArea";
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string _ContentHostName = "PART_SelectedContentHost";
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string _ScrollButtonLeftName = "PART_ScrollButtonLeft";
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string _ScrollButtonRightName = "PART_ScrollButtonRight";
        /// <summary>
        /// Names a DockPanel whose first child is taken as the highlight Rectangle; the panel's
        /// left margin positions the highlight and the rectangle's width sizes it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string _SelectAnimationTabAreaName = "PART_SelectAnimationTabArea";
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string _HeaderPanelName = "PART_HeaderPanel";
        #endregion
        #endregion
        #region Fields
        /// <summary>
        /// Holds the part found as a ScrollViewer; it is only tested for null to decide whether the
        /// scroll commands are created.
        /// </summary>
        private FrameworkElement _TabArea;
        private FrameworkElement _ContentHost;
        private Button _ScrollButtonLeft;
        private Button _ScrollButtonRight;
        /// <summary>
        /// Both commands are registered with UITabControl as owner type; they change SelectedIndex
        /// rather than scrolling the viewer directly.
        /// </summary>
        private readonly RoutedUICommand _ScrollTabAreaLeftCommand = new RoutedUICommand("ScrollTabAreaLeft", "ScrollTabAreaLeft", typeof(UITabControl));
        private readonly RoutedUICommand _ScrollTabAreaRightCommand = new RoutedUICommand("ScrollTabAreaRight", "ScrollTabAreaRight", typeof(UITabControl));
        /// <summary>
        /// Margin.Left of this panel is the highlight's horizontal offset inside the header panel.
        /// </summary>
        private DockPanel _SelectAnimationTabArea;
        private Rectangle _SelectAnimationRect;
        /// <summary>
        /// Required part; its children are indexed with the same indices as Items, so each child at
        /// an item's index is expected to be that item's TabItem.
        /// </summary>
        private TabPanel _HeaderPanel;
        /// <summary>
        /// Set only at the end of the deferred template setup; OnLoaded reads it so the first
        /// placement runs once both Loaded and setup have happened, in whichever order they arrive.
        /// </summary>
        private bool _IsTemplateApplied;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the size of the tab headers.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EUIMainTabControlHeaderSize HeaderSize
        {
            // Setting this runs HeaderSizePropertyChangedCallback, which re-places the highlight
            // without animation because header widths may change.
            get => (EUIMainTabControlHeaderSize) GetValue(HeaderSizeProperty);
            set => SetValue(HeaderSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the tab-strip placement.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dock TabStripPlacement
        {
            // This registration hides the base TabControl property of the same name; its coerce
            // callback rejects every value except Top.
            get => (Dock) GetValue(TabStripPlacementProperty);
            set => SetValue(TabStripPlacementProperty, value);
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="UIMainTabControl"/> class.
        /// </summary>
        public UIMainTabControl()
        {
            UIAnimationBehaviours.SetIsAutoLockedOnStart(this, true);
            // Template setup is deferred to ContextIdle, so Loaded can fire before or after it;
            // both paths trigger the first placement, each guarded by the other's condition.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // When setup has not finished yet, the deferred callback performs the placement itself
            // because it checks IsLoaded.
            if (_IsTemplateApplied)
            {
                //先初始化，对于已经水平的header需要设置没动画效果
                SelectItemAnimated(-1,SelectedIndex);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes
        ///     (such as a rebuilding layout pass) call System.Windows.Controls.Control.OnApplyTemplate().
        ///     In simplest terms, this means the method is called just before a UI element
        ///     displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Bindings put on a previous content host are removed before the template is
            // re-applied, so the old presenter no longer follows this control's settings.
            if (_ContentHost != null)
            {
                BindingOperations.ClearBinding(_ContentHost, UISettings.LayoutAreaProperty);
                BindingOperations.ClearBinding(_ContentHost, ApplicationResources.ColorSchemeProperty);
                BindingOperations.ClearBinding(_ContentHost, ApplicationResources.SpacingSchemeProperty);
                BindingOperations.ClearBinding(_ContentHost, UISettings.SettingsProperty);
                _ContentHost = null;
            }

            base.OnApplyTemplate();

            // In design mode no parts are looked up, so the highlight fields stay null and
            // SelectItemAnimated returns immediately.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Runs at ContextIdle so the template's visual children exist when looked up. An
            // exception thrown inside surfaces from this dispatcher operation, not from
            // OnApplyTemplate. With a null Dispatcher the setup never runs.
            Dispatcher?.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(() =>
                {
                    // A ContentPresenter is tried first and a ContentControl second; if neither
                    // matches, the template is rejected with a key exception naming both types.
                    _ContentHost = GetTemplateChild(_ContentHostName) as ContentPresenter;
                    if (_ContentHost == null)
                    {
                        _ContentHost = GetTemplateChild(_ContentHostName) as ContentControl;
                    }

                    if (_ContentHost == null)
                    {
                        throw UIExceptions.ThrowUITemplateKeyException(_ContentHostName, typeof(ContentPresenter),
                            typeof(ContentControl));
                    }

                    // Only the layout area passes through UITabControl.LayoutAreaConverter; the
                    // other three values are copied unchanged, and all four flow one way from this
                    // control to the host.
                    BindingOperations.SetBinding(
                        _ContentHost,
                        UISettings.LayoutAreaProperty,
                        new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(UISettings.LayoutAreaProperty),
                            Mode = BindingMode.OneWay,
                            Converter = UITabControl.LayoutAreaConverter
                        });

                    BindingOperations.SetBinding(
                        _ContentHost,
                        ApplicationResources.ColorSchemeProperty,
                        new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(ApplicationResources.ColorSchemeProperty),
                            Mode = BindingMode.OneWay
                        });

                    BindingOperations.SetBinding(
                        _ContentHost,
                        ApplicationResources.SpacingSchemeProperty,
                        new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(ApplicationResources.SpacingSchemeProperty),
                            Mode = BindingMode.OneWay
                        });

                    BindingOperations.SetBinding(
                        _ContentHost,
                        UISettings.SettingsProperty,
                        new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(UISettings.SettingsProperty),
                            Mode = BindingMode.OneWay
                        });

                    // The scroll commands are wired only when all three parts are found; with any
                    // part missing, the buttons get no commands.
                    _TabArea = GetTemplateChild(_TabAreaName) as ScrollViewer;
                    _ScrollButtonLeft = GetTemplateChild(_ScrollButtonLeftName) as Button;
                    _ScrollButtonRight = GetTemplateChild(_ScrollButtonRightName) as Button;
                    if (_TabArea != null && _ScrollButtonLeft != null && _ScrollButtonRight != null)
                    {
                        CreateCommands();
                    }

                    _SelectAnimationTabArea = GetTemplateChild(_SelectAnimationTabAreaName) as DockPanel;
                    // A missing panel, or a first child that is not a Rectangle, leaves the
                    // rectangle null, and every later highlight update returns early.
                    _SelectAnimationRect = _SelectAnimationTabArea?.Children[0] as Rectangle;

                    _HeaderPanel = GetTemplateChild(_HeaderPanelName) as TabPanel;
                    if (_HeaderPanel == null)
                    {
                        throw UIExceptions.ThrowUITemplateKeyException(_HeaderPanelName, typeof(TabPanel),
                            typeof(TabPanel));
                    }

                    // Re-places the highlight whenever the header panel's size changes, for
                    // example when the window is resized.
                    _HeaderPanel.SizeChanged += HeaderPanelOnSizeChanged;

                    _IsTemplateApplied = true;
                    // If Loaded has already fired, OnLoaded saw the flag unset and did nothing, so
                    // the first placement happens here.
                    if (IsLoaded)
                    {
                        //先初始化，对于已经水平的header需要设置没动画效果
                        SelectItemAnimated(-1,SelectedIndex);
                    }
                }));
        }

        /// <summary>
        /// 仅在调整窗体大小的时候用来恢复激活item的下环绘制位置
        /// </summary>
        private void HeaderPanelOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Passing the same index twice makes both measurements come from one tab: a tab now at
            // X=100 with width 80 gives From and To of 100 for the margin and 80 for the width, so
            // the highlight jumps to the tab's current bounds.
            SelectItemAnimated(SelectedIndex, SelectedIndex);
        }

        /// <summary>
        /// 实时控制激活item的下划线动画
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // The old index is the position of the first removed item; it is -1 when nothing was
            // removed (first selection) or when that item is no longer in Items, and either case
            // places the highlight without animation.
            SelectItemAnimated(e.RemovedItems?.Count > 0 ? Items.IndexOf(e.RemovedItems[0]) : -1, SelectedIndex);
        }

        /// <summary>
        /// 属性值改变回调，动态改变HeaderSize大小
        /// </summary>
        private static void HeaderSizePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses an old index of -1 so the highlight jumps to the resized header instead of
            // animating.
            if (d is UIMainTabControl uiMainControl)
            {
                //先初始化，对于已经水平的header需要设置没动画效果
                uiMainControl.SelectItemAnimated(-1, uiMainControl.SelectedIndex);
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Creates the commands.
        /// </summary>
        private void CreateCommands()
        {
            // Left from no selection (-1) selects the last item; otherwise it selects the previous
            // one. With 3 items, -1 selects index 2 and 1 selects index 0. The command is disabled
            // at index 0.
            CommandBindings.Add(
                new CommandBinding(_ScrollTabAreaLeftCommand,
                    (a, b) => SetValue(Selector.SelectedIndexProperty,
                        SelectedIndex == -1 ? Items.Count - 1 : (SelectedIndex - 1)),
                    (a, b) => b.CanExecute = SelectedIndex > 0 || SelectedIndex == -1));
            // Right from -1 selects index 0 and otherwise the next item; the command is disabled
            // on the last item, for example at index 2 of 3.
            CommandBindings.Add(
                new CommandBinding(_ScrollTabAreaRightCommand,
                    (a, b) => SetValue(Selector.SelectedIndexProperty, SelectedIndex + 1),
                    (a, b) => b.CanExecute = SelectedIndex < Items.Count - 1 || SelectedIndex == -1));
            _ScrollButtonLeft.Command = _ScrollTabAreaLeftCommand;
            _ScrollButtonRight.Command = _ScrollTabAreaRightCommand;
        }

        /// <summary>
        /// 使用动画选中header
        /// </summary>
        private void SelectItemAnimated(int oldIndex, int newIndex)
        {
            // Nothing happens until all three highlight parts are resolved, which also covers
            // design mode and templates without the animation area.
            if (_SelectAnimationRect == null || _SelectAnimationTabArea == null || _HeaderPanel == null)
            {
                return;
            }
            // No selection collapses the highlight to zero width at offset 0, synchronously and
            // without measuring any header.
            if (newIndex == -1)
            {
                //重置为没有选中时的状态
                _SelectAnimationRect.Width = 0;
                _SelectAnimationTabArea.Margin = new Thickness(0);
            }
            else
            {
                //这里需要使用异步的方式抛出里布局稳定后执行
                Application.Current.Dispatcher.InvokeAsync(new Action(() =>
                {
                    // Queued at Loaded priority so the header's ActualWidth and position reflect
                    // the completed layout of the new selection.
                    if (!(_HeaderPanel.Children[newIndex] is TabItem newSelectedItem))
                    {
                        return;
                    }

                    // The offset is the new tab's origin mapped into header panel coordinates: a
                    // tab starting 150 units into the panel with width 90 yields a 90-wide
                    // highlight at left margin 150.
                    var newItemWidth = newSelectedItem.ActualWidth;
                    var newTargetGeneralTransform = newSelectedItem.TransformToAncestor(_HeaderPanel);
                    var newTargetPoint = newTargetGeneralTransform.Transform(new Point(0, 0));
                    var newItemLeftMargin = newTargetPoint.X;

                    // Initial placement sets width and margin directly and binds the fill to the
                    // enabled highlight-stroke layer, undoing any disabled fill left earlier.
                    if (oldIndex == -1)
                    {
                        _SelectAnimationRect.Width = newItemWidth;
                        //对于首次显示Tab的情况，不需要动画平滑移动
                        _SelectAnimationTabArea.Margin = new Thickness(newItemLeftMargin, 0, 0, 0);
                        BindingOperations.SetBinding(
                            _SelectAnimationRect,
                            Shape.FillProperty,
                            new UILayer
                            {
                                Layer = LayerActive.HighlightStroke,
                                State = EUILayerState.Enabled
                            });
                    }
                    else
                    {
                        // If the old index does not hold a TabItem, the update stops here,
                        // including the disabled-fill check for the new tab.
                        if (!(_HeaderPanel.Children[oldIndex] is TabItem oldSelectedItem))
                        {
                            return;
                        }

                        var oldItemWidth = oldSelectedItem.ActualWidth;
                        var oldTargetGeneralTransform =
                            oldSelectedItem.TransformToAncestor(_HeaderPanel);
                        var oldTargetPoint = oldTargetGeneralTransform.Transform(new Point(0, 0));
                        var oldItemLeftMargin = oldTargetPoint.X;

                        // Leaving a disabled tab means the fill may still be bound to the disabled
                        // state, so it is reset to enabled before the new tab's state is checked.
                        if (!oldSelectedItem.IsEnabled)
                        {
                            BindingOperations.SetBinding(
                                _SelectAnimationRect,
                                Shape.FillProperty,
                                new UILayer
                                {
                                    Layer = LayerActive.HighlightStroke,
                                    State = EUILayerState.Enabled
                                });
                        }

                        //这里判断的是上一次x移动的方向
                        if (UITargetAnimationBehaviours.GetExecutionState(_SelectAnimationRect) ==
                            EUIAnimationBehavioursExecutionState.Forward)
                        {
                            // Each call flips the stored execution state and writes From and To in
                            // the order that matches it. Example: old tab width 80 at X=0, new tab
                            // width 100 at X=80, state Forward: the rectangle gets From 100, To 80
                            // and the margin gets From 80, To 0, both marked Backward.
                            UIDoubleAnimationBehaviours.SetFrom(_SelectAnimationRect, newItemWidth);
                            UIDoubleAnimationBehaviours.SetTo(_SelectAnimationRect, oldItemWidth);
                            UITargetAnimationBehaviours.SetExecutionState(_SelectAnimationRect,
                                EUIAnimationBehavioursExecutionState.Backward);

                            UIThicknessAnimationBehaviours.SetFrom(_SelectAnimationTabArea,
                                new Thickness(newItemLeftMargin, 0, 0, 0));
                            UIThicknessAnimationBehaviours.SetTo(_SelectAnimationTabArea,
                                new Thickness(oldItemLeftMargin, 0, 0, 0));
                            UITargetAnimationBehaviours.SetExecutionState(_SelectAnimationTabArea,
                                EUIAnimationBehavioursExecutionState.Backward);
                        }
                        else
                        {
                            // Reached when the last state was not Forward, including the first
                            // animated move. With the example numbers the rectangle gets From 80,
                            // To 100 and the margin gets From 0, To 80, both marked Forward.
                            UIDoubleAnimationBehaviours.SetFrom(_SelectAnimationRect, oldItemWidth);
                            UIDoubleAnimationBehaviours.SetTo(_SelectAnimationRect, newItemWidth);
                            UITargetAnimationBehaviours.SetExecutionState(_SelectAnimationRect,
                                EUIAnimationBehavioursExecutionState.Forward);

                            UIThicknessAnimationBehaviours.SetFrom(_SelectAnimationTabArea,
                                new Thickness(oldItemLeftMargin, 0, 0, 0));
                            UIThicknessAnimationBehaviours.SetTo(_SelectAnimationTabArea,
                                new Thickness(newItemLeftMargin, 0, 0, 0));
                            UITargetAnimationBehaviours.SetExecutionState(_SelectAnimationTabArea,
                                EUIAnimationBehavioursExecutionState.Forward);
                        }
                    }

                    // Applied last so a disabled new tab overrides the enabled fill set by either
                    // branch above.
                    if (!newSelectedItem.IsEnabled)
                    {
                        BindingOperations.SetBinding(
                            _SelectAnimationRect,
                            Shape.FillProperty,
                            new UILayer
                            {
                                Layer = LayerActive.HighlightStroke,
                                State = EUILayerState.Disabled
                            });
                    }
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }
        #endregion
        #region DependencyProperties

        /// <summary>
        /// Identifies the <see cref="TabStripPlacement"/> dependency property.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty TabStripPlacementProperty = DependencyProperty.Register(
            nameof(TabStripPlacement),
            typeof(Dock),
            typeof(UIMainTabControl),
            new FrameworkPropertyMetadata(
                Dock.Top,
                null,
                (o, value) =>
                {
                    //外部设置的TabStripPlacement一定是Top，否则会抛出异常
                    if ((Dock) value != Dock.Top)
                    {
                        // Any value other than Top makes SetValue throw, so the strip can never be
                        // placed elsewhere.
                        throw new NotSupportedException("Set TabStripPlacement is not supported for UIMainTabControl");
                    }

                    // Top passes through unchanged.
                    return value;
                }));

        /// <summary>
        /// Identifies the <see cref="HeaderSize"/> dependency property.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty HeaderSizeProperty = DependencyProperty.Register(
            nameof(HeaderSize),
            typeof(EUIMainTabControlHeaderSize),
            typeof(UIMainTabControl),
            new FrameworkPropertyMetadata(
                EUIMainTabControlHeaderSize.TextM,
                HeaderSizePropertyChangedCallback));

        #endregion

        #region [Enumerations]
        #region Enum HeaderLayer
        /// <summary>
        /// HighlightStroke is the layer the highlight rectangle's fill is bound to, in enabled or
        /// disabled state, by SelectItemAnimated.
        /// </summary>
        public enum LayerActive
        {
            Txt,
            ItemBgFill,
            HighlightStroke
        }

        #endregion
        #region Enum HeaderLayer
        public enum LayerDefault
        {
            Arrow,
            Txt,
            ItemBgFill
        }

        #endregion
        #region Enum HeaderSpacing
        public enum Spacing
        {
            PaddingM,
            PaddingS,
            Margin
        }
        #endregion
        #endregion
    }
}
