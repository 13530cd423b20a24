using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Represents all states that are necessary to determine the UILayerBrush.
    /// </summary>
    internal struct UILayerAutoStateStates
    {
        // Read Only
        public     bool IsInit                 { get; }

        // Layout Area
        public     EUILayoutAreaType LayoutArea          { get; }
        public     EUILayoutAreaType LayoutAreaModifiers { get; }

        // Color Scheme
        public     EUIColorScheme    ColorScheme         { get; }

        // Current State (Enabled, Focused, Pressed)
        public     bool IsEnabled              { get; }
        public     bool IsFocused              { get; }
        public     bool IsPressed              { get; }
        /// <summary>
        /// Derived from the three control-specific flags, so it needs no backing value of its own.
        /// </summary>
        public     bool IsReadOnly             => IsReadOnlyTextBox || IsReadOnlyNumericBox || IsReadOnlyCheckBox;
        public     bool IsReadOnlyTextBox      { get; }
        public     bool IsReadOnlyNumericBox   { get; }
        public     bool IsReadOnlyCheckBox     { get; }

        /// <summary>
        /// Reads each state from the values array at the position the index map recorded; a state
        /// with no recorded position, or with a value of another type, keeps its default (IsEnabled
        /// defaults to true). A pressed menu item counts as pressed.
        /// </summary>
        public UILayerAutoStateStates(UILayerAutoState.StatesIndexes states, object[] values)
        {
            T Get<T>(int index, T fallback) => index >= 0 && values != null && index < values.Length && values[index] is T value ? value : fallback;

            IsInit                = true;
            LayoutArea            = Get(states.LayoutAreaIndex, EUILayoutAreaType.Undefined);
            LayoutAreaModifiers   = Get(states.LayoutAreaModifiersIndex, EUILayoutAreaType.Undefined);
            ColorScheme           = Get(states.ColorSchemeIndex, default(EUIColorScheme));
            IsEnabled             = Get(states.IsEnabledIndex, true);
            IsFocused             = Get(states.IsFocusedIndex, false);
            IsPressed             = Get(states.IsPressedIndex, false) || Get(states.IsPressedMenuItemIndex, false);
            IsReadOnlyTextBox     = Get(states.IsReadOnlyTextBoxIndex, false);
            IsReadOnlyNumericBox  = Get(states.IsReadOnlyNumericBoxIndex, false);
            IsReadOnlyCheckBox    = Get(states.IsReadOnlyCheckBoxIndex, false);
            IsMouseOverUIElement  = Get(states.IsMouseOverUIElementIndex, false);
            IsHoveredThumbnail    = Get(states.IsHoveredThumbnailIndex, false);
            IsHighlightedMenuItem = Get(states.IsHighlightedMenuItemIndex, false);
        }

        // Mouse Over State
        public     bool IsMouseOver            => IsMouseOverUIElement || IsHoveredThumbnail || IsHighlightedMenuItem;
        public     bool IsMouseOverUIElement   { get; }
        public     bool IsHoveredThumbnail     { get; }
        public     bool IsHighlightedMenuItem  { get; }
    }
}
