namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Provides all different states for layers
    /// </summary>
    public enum EUILayerState : byte
    {
        /// <summary>
        /// The layer uses no state.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// The layer is hovered and focused and read-only.
        /// </summary>
        HoveredReadOnly,

        /// <summary>
        /// The layer is hovered but not focused, but read only.
        /// </summary>
        FocusedReadOnly,

        /// <summary>
        /// The layer is in read only mode, but has a focus.
        /// </summary>
        ReadOnly,

        /// <summary>
        /// The layer is pressed, because the mouse button was down, and focused.
        /// </summary>
        PressedFocused,

        /// <summary>
        /// The layer is hovered and focused.
        /// </summary>
        HoveredFocused,

        /// <summary>
        /// The layer is pressed, because the mouse button was down, and not focused.
        /// </summary>
        Pressed,

        /// <summary>
        /// The layer is hovered but not focused.
        /// </summary>
        Hovered,

        /// <summary>
        /// The layer is focused.
        /// </summary>
        Focused,

        /// <summary>
        /// The layer is currently enabled, but is not focused or hovered.
        /// </summary>
        Enabled
    }
}
