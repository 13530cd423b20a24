namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the layer number of icons
    /// </summary>
    public enum EUIIconLayers : byte
    {
        /// <summary>
        /// Undefined, no icon layer exists
        /// </summary>
        Undefined,
        /// <summary>
        /// The icon layer number 1
        /// </summary>
        Background,
        /// <summary>
        /// The icon layer number 2
        /// </summary>
        Foreground1,
        /// <summary>
        /// The icon layer number 3
        /// </summary>
        Foreground2,
        /// <summary>
        /// The icon layer number 4
        /// </summary>
        Foreground3
    }
}
