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

        // Mouse Over State
        public     bool IsMouseOver            => IsMouseOverUIElement || IsHoveredThumbnail || IsHighlightedMenuItem;
        public     bool IsMouseOverUIElement   { get; }
        public     bool IsHoveredThumbnail     { get; }
        public     bool IsHighlightedMenuItem  { get; }
    }
}
