namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
    /// <summary>
    /// Connection between key (xaml name) and UI data
    /// </summary>
    public class UIVisualFocusParameter
    {
        /// <summary>
        /// Xaml name of the UI visual
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Data for the UI visual like changed visual state.
        /// </summary>
        /// <remarks>
        /// Data that is relavent for the xaml UI logic for the UI code access like setting the focus.
        /// </remarks>
        public object Value { get; set; }
    }
}
