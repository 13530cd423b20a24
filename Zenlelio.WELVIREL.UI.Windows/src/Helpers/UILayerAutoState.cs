/*
 * Builds a WPF MultiBinding that adds its child bindings on demand, one per element property that
 * a layer appearance needs, so a brush can follow the state of the element it is applied to.
 * Setting Layer, or any of the Light/Dark brush setters, runs UpdateBindings. UpdateBindings takes
 * the appearance from the application layer storage or from the user-defined appearance, then adds
 * bindings for layout area, color scheme and the states that appearance lists. Each added binding
 * records its position in the _States index table, so the values array handed to the converter can
 * be read by meaning instead of by position. This class only ever adds bindings, each at most
 * once, and all of them share the RelativeSource held here.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Replaces the content property setting inherited from MultiBinding; Bindings is filled only
    /// by the Update methods below.
    /// </summary>
    [ContentProperty("")]
    public sealed class UILayerAutoState : MultiBinding, IUILayerAutoState
    {
        #region Fields

        /// <summary>
        /// Key looked up in the application layer storage; while null, the user-defined appearance
        /// built by the brush setters is used.
        /// </summary>
        Enum _Layer;
        /// <summary>
        /// Copied into every child binding as it is created; the default Self makes each binding
        /// read a property of the element that the MultiBinding targets.
        /// </summary>
        RelativeSource _RelativeSource;
        /// <summary>
        /// Starts with Count 0 and every index at -1, meaning no child binding has been added yet.
        /// </summary>
        StatesIndexes _States = new StatesIndexes(0);
        #endregion Fields

        #region Constructors

        public UILayerAutoState() : this(null)
        {
        }

        public UILayerAutoState(Enum layer)
        {
            // Must be set before Layer, because the Layer setter can add child bindings right
            // away, and each one copies RelativeSource when it is created.
            _RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            Layer = layer;
            // The converter receives this instance as its parameter, which gives it the
            // IUILayerAutoState members: RankValues and UserLayerAppearance.
            base.Converter = ApplicationResources.LayerAutoStateConverter;
            base.ConverterParameter = this;
            // OneWay: element state flows to the target only, never back to the element
            // properties.
            base.Mode = BindingMode.OneWay;
            // Used by WPF whenever the binding cannot produce a value.
            base.FallbackValue = System.Drawing.Brushes.Transparent;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// WPF passes values in the order of Bindings, which is the order in which the indexes in
        /// _States were assigned, so pairing the two lets a value be found by its index field.
        /// Example: with only ColorScheme and IsFocused added, values[0] is the scheme and
        /// values[1] is focus.
        /// </summary>
        UILayerAutoStateStates IUILayerAutoState.RankValues(object[] values)
        {
            // To not allocate additional array with values for each call from our values converter, we split it into virtual array!
            return new UILayerAutoStateStates(_States, values);
        }

        /// <summary>
        /// Picks the appearance, then adds whatever bindings it needs; bindings already present are
        /// kept. Example: with Layer null and no brush setter called yet, appearance is null,
        /// neither cast matches, and nothing is added.
        /// </summary>
        void UpdateBindings()
        {
            var appearance = Layer != null ? ((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(Layer) : UserLayerAppearance;
            var la = appearance as UILayerAppearance;
            if (la != null)
            {
                // Layout bindings are only needed when the appearance has a child or a nonzero
                // area.
                if (la.Child != null || la.Area != 0)
                {
                    UpdateLayoutAreaBinding();
                    UpdateLayoutAreaModifiersBinding();
                }

                // The user path is taken whenever any brush setter has run, even when la came from
                // Layer.
                if (UserLayerAppearance != null)
                {
                    UpdateBindingsForUserLayerAppearance(la);
                }
                else
                {
                    UpdateBindingsForInternalLayerAppearance(la);
                }
            }
            else
            {
                // Icon appearances get only the two layout bindings; no color scheme or state
                // bindings are added for them.
                var iconAppearance = appearance as UILayerIconAppearance;
                if (iconAppearance != null)
                {
                    UpdateLayoutAreaBinding();
                    UpdateLayoutAreaModifiersBinding();
                }
            }
        }

        /// <summary>
        /// For each state, adds bindings for every control kind it could apply to, without
        /// consulting the target flags of la. Composite states add their extra part and then jump
        /// to the simple case with goto.
        /// </summary>
        void UpdateBindingsForUserLayerAppearance(UILayerAppearance la)
        {
            UpdateColorSchemeBinding();

            // Avoid multiple update bindings only if there have (strange) layer anulating.
            var ignoredStates = la.GetStates();
            // A state that repeats, or two states that share a part, is harmless, because each
            // Update method adds its binding only once.
            foreach (var state in ignoredStates)
            {
                switch (state)
                {
                    case EUILayerState.Disabled:
                        UpdateIsEnabledBinding();
                        break;
                    case EUILayerState.Focused:
                        UpdateIsFocusedBinding();
                        break;
                    case EUILayerState.Pressed:
                        UpdateIsPressedButtonBinding();
                        UpdateIsPressedMenuItemBinding();
                        break;
                    // PressedFocused is focus plus everything Pressed adds.
                    case EUILayerState.PressedFocused:
                        UpdateIsFocusedBinding();
                        goto case EUILayerState.Pressed;
                    case EUILayerState.HoveredFocused:
                        UpdateIsFocusedBinding();
                        goto case EUILayerState.Hovered;
                    // HoveredReadOnly adds only the general mouse-over binding before the ReadOnly
                    // bindings, not the thumbnail or menu item hover bindings.
                    case EUILayerState.HoveredReadOnly:
                        UpdateIsMouseOverUIElementBinding();
                        goto case EUILayerState.ReadOnly;
                    case EUILayerState.FocusedReadOnly:
                        UpdateIsFocusedBinding();
                        goto case EUILayerState.ReadOnly;
                    case EUILayerState.Hovered:
                        UpdateIsHoveredThumbnailBinding();
                        UpdateIsHighlightedMenuItemBinding();
                        UpdateIsMouseOverUIElementBinding();
                        break;
                    case EUILayerState.ReadOnly:
                        UpdateIsReadOnlyTextBoxBinding();
                        UpdateIsReadOnlyNumericBoxBinding();
                        UpdateIsReadOnlyCheckBoxBinding();
                        break;
                }
            }
        }

        /// <summary>
        /// Same decomposition of states as the user path, but the target flags of la narrow each
        /// state to the control kinds it applies to.
        /// </summary>
        void UpdateBindingsForInternalLayerAppearance(UILayerAppearance la)
        {
            UpdateColorSchemeBinding();

            // Avoid multiple update bindings only if there have (strange) layer anulating.
            var ignoredStates = la.GetStates();
            foreach (var state in ignoredStates)
            {
                switch (state)
                {
                    case EUILayerState.Disabled:
                        UpdateIsEnabledBinding();
                        break;
                    case EUILayerState.Focused:
                        UpdateIsFocusedBinding();
                        break;
                    case EUILayerState.Pressed:
                        // Both pressed bindings are added when both flags are set, and none when
                        // neither is set.
                        if (la.IsButtonTarget)
                        {
                            UpdateIsPressedButtonBinding();
                        }

                        if (la.IsMenuItemTarget)
                        {
                            UpdateIsPressedMenuItemBinding();
                        }

                        break;
                    case EUILayerState.PressedFocused:
                        UpdateIsFocusedBinding();
                        goto case EUILayerState.Pressed;
                    case EUILayerState.HoveredFocused:
                        UpdateIsFocusedBinding();
                        goto case EUILayerState.Hovered;
                    case EUILayerState.HoveredReadOnly:
                        UpdateIsMouseOverUIElementBinding();
                        goto case EUILayerState.ReadOnly;
                    case EUILayerState.FocusedReadOnly:
                        UpdateIsFocusedBinding();
                        goto case EUILayerState.ReadOnly;
                    case EUILayerState.Hovered:
                        // Priority order: thumbnail, then menu item, then any UIElement as the
                        // default.
                        if (la.IsThumbnailTarget)
                        {
                            UpdateIsHoveredThumbnailBinding();
                        }
                        else if (la.IsMenuItemTarget)
                        {
                            UpdateIsHighlightedMenuItemBinding();
                        }
                        else
                        {
                            UpdateIsMouseOverUIElementBinding();
                        }
                        break;
                    case EUILayerState.ReadOnly:
                        // Priority order: text box, numeric box, check box; with none of these
                        // flags set, no read-only binding is added.
                        if (la.IsTextBoxTarget)
                        {
                            UpdateIsReadOnlyTextBoxBinding();
                        }
                        else if (la.IsNumericBoxTarget)
                        {
                            UpdateIsReadOnlyNumericBoxBinding();
                        }
                        else if (la.IsCheckBoxTarget)
                        {
                            UpdateIsReadOnlyCheckBoxBinding();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Every Update method below follows one pattern: an index below 0 means not yet added, and
        /// the new binding takes the next position. Example: if Count is 2, the binding is added at
        /// position 2, LayoutAreaIndex becomes 2, and Count becomes 3.
        /// </summary>
        void UpdateLayoutAreaBinding()
        {
            if (_States.LayoutAreaIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(UISettings.LayoutAreaProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = EUILayoutAreaType.FirstHierarchy
                });
                // Post-increment hands out the old Count as the index, which matches the position
                // Bindings.Add just used.
                _States.LayoutAreaIndex = _States.Count++;
            }
        }

        void UpdateLayoutAreaModifiersBinding()
        {
            if (_States.LayoutAreaModifiersIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(UISettings.LayoutAreaModifiersProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = EUILayoutAreaType.Undefined
                });
                // The fallback is an EUILayoutAreaType value, used when the attached property
                // cannot be read.
                _States.LayoutAreaModifiersIndex = _States.Count++;
            }
        }

        void UpdateColorSchemeBinding()
        {
            if (_States.ColorSchemeIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(ApplicationResources.ColorSchemeProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = EUIColorScheme.Light
                });
                // Falls back to the light scheme when the scheme property cannot be read.
                _States.ColorSchemeIndex = _States.Count++;
            }
        }

        void UpdateIsEnabledBinding()
        {
            if (_States.IsEnabledIndex < 0)
            {
                // ButtonBase.IsEnabledProperty resolves to the dependency property that UIElement
                // defines, so this binding works on any element; the fallback treats the element
                // as enabled.
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(ButtonBase.IsEnabledProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = true
                });
                _States.IsEnabledIndex = _States.Count++;
            }
        }

        void UpdateIsFocusedBinding()
        {
            if (_States.IsFocusedIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(UIElement.IsFocusedProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsFocusedIndex = _States.Count++;
            }
        }

        void UpdateIsPressedButtonBinding()
        {
            if (_States.IsPressedIndex < 0)
            {
                // Reads the ButtonBase press state; menu items get their own binding in
                // UpdateIsPressedMenuItemBinding.
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(ButtonBase.IsPressedProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsPressedIndex = _States.Count++;
            }
        }

        void UpdateIsReadOnlyTextBoxBinding()
        {
            if (_States.IsReadOnlyTextBoxIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(TextBoxBase.IsReadOnlyProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsReadOnlyTextBoxIndex = _States.Count++;
            }
        }

        void UpdateIsReadOnlyNumericBoxBinding()
        {
            if (_States.IsReadOnlyNumericBoxIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(UINumericBox.IsReadOnlyProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsReadOnlyNumericBoxIndex = _States.Count++;
            }
        }

        void UpdateIsReadOnlyCheckBoxBinding()
        {
            if (_States.IsReadOnlyCheckBoxIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(UICheckBox.IsReadOnlyProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsReadOnlyCheckBoxIndex = _States.Count++;
            }
        }

        void UpdateIsMouseOverUIElementBinding()
        {
            if (_States.IsMouseOverUIElementIndex < 0)
            {
                // The general hover binding, used for any element that is not a thumbnail or menu
                // item target.
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(UIElement.IsMouseOverProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsMouseOverUIElementIndex = _States.Count++;
            }
        }

        void UpdateIsHoveredThumbnailBinding()
        {
            if (_States.IsHoveredThumbnailIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(UIThumbnail.IsHoveredProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsHoveredThumbnailIndex = _States.Count++;
            }
        }

        void UpdateIsHighlightedMenuItemBinding()
        {
            if (_States.IsHighlightedMenuItemIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(MenuItem.IsHighlightedProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsHighlightedMenuItemIndex = _States.Count++;
            }
        }

        void UpdateIsPressedMenuItemBinding()
        {
            if (_States.IsPressedMenuItemIndex < 0)
            {
                base.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(MenuItem.IsPressedProperty),
                    RelativeSource = RelativeSource,
                    FallbackValue = false
                });
                _States.IsPressedMenuItemIndex = _States.Count++;
            }
        }

        /// <summary>
        /// ShouldSerialize methods follow the TypeDescriptor convention; returning false keeps
        /// these properties out of serialized markup, since the Layer and brush setters rebuild the
        /// bindings.
        /// </summary>
        bool ShouldSerializeBindings()
        {
            return false;
        }

        bool ShouldSerializeValidationRules()
        {
            return false;
        }

        bool ShouldSerializeFallbackValue()
        {
            return false;
        }

        bool ShouldSerializeTargetNullValue()
        {
            return false;
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// A new value replaces the old one and is pushed into every child binding only when it
        /// differs in mode, ancestor type or ancestor level, or when either value is null. Setting
        /// another Self source changes nothing.
        /// </summary>
        public RelativeSource RelativeSource
        {
            get { return _RelativeSource; }
            set
            {
                if (value == null || _RelativeSource == null ||
                    _RelativeSource.Mode != value.Mode ||
                    _RelativeSource.AncestorType != value.AncestorType ||
                    _RelativeSource.AncestorLevel != value.AncestorLevel)
                {
                    _RelativeSource = value;
                    foreach (var binding in base.Bindings)
                    {
                        // The cast holds because this class adds only Binding instances.
                        var uiBinding = (Binding)binding;
                        uiBinding.RelativeSource = value;
                    }
                }
            }
        }

        /// <summary>
        /// ConstructorArgument maps Layer to the layer constructor parameter, so XAML writers can
        /// pass it to the constructor.
        /// </summary>
        [DefaultValue(null)]
        [ConstructorArgument("layer")]
        public Enum Layer
        {
            get
            {
                return _Layer;
            }
            set
            {
                // Only a real change runs UpdateBindings; setting null clears the key but keeps
                // every binding already added.
                if (!object.Equals(_Layer, value))
                {
                    _Layer = value;
                    if (value != null)
                    {
                        UpdateBindings();
                    }
                }
            }
        }

        /// <summary>
        /// Each brush setter is write-only: it stores the brush in the user appearance, creating
        /// that appearance on first use, then runs UpdateBindings so any newly defined state gets
        /// its bindings.
        /// </summary>
        public UIBrushDefinition LightDisabled { set { UserLayerAppearanceInit.LightDisabled = value; UpdateBindings(); } }

        public UIBrushDefinition LightHoveredReadOnly { set { UserLayerAppearanceInit.LightHoveredReadOnly = value; UpdateBindings(); } }

        public UIBrushDefinition LightFocusedReadOnly { set { UserLayerAppearanceInit.LightFocusedReadOnly = value; UpdateBindings(); } }

        public UIBrushDefinition LightReadOnly { set { UserLayerAppearanceInit.LightReadOnly = value; UpdateBindings(); } }

        public UIBrushDefinition LightPressedFocused { set { UserLayerAppearanceInit.LightPressedFocused = value; UpdateBindings(); } }

        public UIBrushDefinition LightHoveredFocused { set { UserLayerAppearanceInit.LightHoveredFocused = value; UpdateBindings(); } }

        public UIBrushDefinition LightPressed { set { UserLayerAppearanceInit.LightPressed = value; UpdateBindings(); } }

        public UIBrushDefinition LightHovered { set { UserLayerAppearanceInit.LightHovered = value; UpdateBindings(); } }

        public UIBrushDefinition LightFocused { set { UserLayerAppearanceInit.LightFocused = value; UpdateBindings(); } }

        public UIBrushDefinition LightEnabled { set { UserLayerAppearanceInit.LightEnabled = value; UpdateBindings(); } }

        public UIBrushDefinition DarkDisabled { set { UserLayerAppearanceInit.DarkDisabled = value; UpdateBindings(); } }

        public UIBrushDefinition DarkHoveredReadOnly { set { UserLayerAppearanceInit.DarkHoveredReadOnly = value; UpdateBindings(); } }

        public UIBrushDefinition DarkFocusedReadOnly { set { UserLayerAppearanceInit.DarkFocusedReadOnly = value; UpdateBindings(); } }

        public UIBrushDefinition DarkReadOnly { set { UserLayerAppearanceInit.DarkReadOnly = value; UpdateBindings(); } }

        public UIBrushDefinition DarkPressedFocused { set { UserLayerAppearanceInit.DarkPressedFocused = value; UpdateBindings(); } }

        public UIBrushDefinition DarkHoveredFocused { set { UserLayerAppearanceInit.DarkHoveredFocused = value; UpdateBindings(); } }

        public UIBrushDefinition DarkPressed { set { UserLayerAppearanceInit.DarkPressed = value; UpdateBindings(); } }

        public UIBrushDefinition DarkHovered { set { UserLayerAppearanceInit.DarkHovered = value; UpdateBindings(); } }

        public UIBrushDefinition DarkFocused { set { UserLayerAppearanceInit.DarkFocused = value; UpdateBindings(); } }

        public UIBrushDefinition DarkEnabled { set { UserLayerAppearanceInit.DarkEnabled = value; UpdateBindings(); } }

        internal UILayerAppearance UserLayerAppearance { get; private set; }

        /// <summary>
        /// Exposes the user appearance to the converter through the interface while the property
        /// itself stays internal.
        /// </summary>
        UILayerAppearance IUILayerAutoState.UserLayerAppearance { get { return UserLayerAppearance; } }

        /// <summary>
        /// Created lazily with IsIgnoreUndefinedStates set, so the appearance exists only once a
        /// brush setter has run.
        /// </summary>
        UILayerAppearance UserLayerAppearanceInit { get { return UserLayerAppearance ?? (UserLayerAppearance = new UILayerAppearance { IsIgnoreUndefinedStates = true }); } }

        /// <summary>
        /// These private members hide the inherited MultiBinding properties of the same names
        /// inside this class; they do not affect the binding itself, which is why the constructor
        /// and Update methods write through base.
        /// </summary>
        string BindingGroupName { get; set; }

        int Delay { get; set; }

        object FallbackValue { get; set; }

        string StringFormat { get; set; }

        object TargetNullValue { get; set; }

        IMultiValueConverter Converter { get; set; }

        CultureInfo ConverterCulture { get; set; }

        object ConverterParameter { get; set; }

        BindingMode Mode { get; set; }

        bool NotifyOnSourceUpdated { get; set; }

        bool NotifyOnTargetUpdated { get; set; }

        bool NotifyOnValidationError { get; set; }

        UpdateSourceExceptionFilterCallback UpdateSourceExceptionFilter { get; set; }

        UpdateSourceTrigger UpdateSourceTrigger { get; set; }

        bool ValidatesOnDataErrors { get; set; }

        bool ValidatesOnExceptions { get; set; }

        bool ValidatesOnNotifyDataErrors { get; set; }

        Collection<ValidationRule> ValidationRules { get; set; }

        Collection<BindingBase> Bindings { get; }
        #endregion Properties

        #region Nested

        /// <summary>
        /// Mutable struct held in the _States field and changed in place through that field; -1
        /// marks a binding that is absent, and Count is the next free position in Bindings.
        /// </summary>
        internal struct StatesIndexes
        {
            /// <summary>
            /// Every index starts at -1, because the default of 0 would read as already bound at
            /// position 0.
            /// </summary>
            public StatesIndexes(int count)
            {
                Count = count;
                LayoutAreaIndex = -1;
                LayoutAreaModifiersIndex = -1;
                ColorSchemeIndex = -1;
                IsEnabledIndex = -1;
                IsFocusedIndex = -1;
                IsPressedIndex = -1;
                IsReadOnlyTextBoxIndex = -1;
                IsReadOnlyNumericBoxIndex = -1;
                IsReadOnlyCheckBoxIndex = -1;
                IsMouseOverUIElementIndex = -1;
                IsHoveredThumbnailIndex = -1;
                IsHighlightedMenuItemIndex = -1;
                IsPressedMenuItemIndex = -1;
            }

            /// <summary>
            /// Number of child bindings added so far, which is also the next index to assign.
            /// </summary>
            public int Count 
            { 
                get;
                set; 
            }

            public int LayoutAreaIndex
            {
                get;
                set;
            }

            public int LayoutAreaModifiersIndex
            {
                get;
                set;
            }

            public int ColorSchemeIndex
            {
                get;
                set;
            }

            public int IsEnabledIndex
            {
                get;
                set;
            }

            public int IsFocusedIndex
            {
                get;
                set;
            }

            public int IsPressedIndex
            {
                get;
                set;
            }

            public int IsReadOnlyTextBoxIndex
            {
                get;
                set;
            }

            public int IsReadOnlyNumericBoxIndex 
            { 
                get;
                set;
            }

            public int IsReadOnlyCheckBoxIndex
            {
                get;
                set;
            }

            public int IsMouseOverUIElementIndex
            {
                get;
                set;
            }

            public int IsHoveredThumbnailIndex
            {
                get;
                set;
            }

            public int IsHighlightedMenuItemIndex
            {
                get;
                set;
            }

            public int IsPressedMenuItemIndex
            {
                get;
                set;
            }
        }
        #endregion Nested
    }
}
