namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Interface for zooming multiple elements into one same zoom factor. This is, to zoom elements in a uniform workspace.
    /// </summary>
    /// <remarks>
    /// Be cautious with elements, you can only calculate a common high contrast mode factor.
    /// Because high contrast mode has a limited range (between 0.75 and 2.0 currently).
    /// </remarks>
    public interface IUIWorkspaceScaling
    {
        /// <summary>
        /// Updates the scaling of the UI element after it has been initialized completely
        /// or a global scaling setting has been changed.
        /// </summary>
        void UpdateScaling();

        /// <summary>
        /// Gets or sets the desired workspace zoom. That is the workspace zoom value for generally zooming all UI independent
        /// of special conditions (like current resolution etc.)
        /// </summary>
        /// <value>The desired workspace zoom.</value>
        double DesiredWorkspaceZoom { get; set; }
        /// <summary>
        /// Gets the global calculated relative zoom factor for use in calculating uniform zoom of multiple elements.
        /// </summary>
        /// <remarks>If you calculate zooming to one thing, that would be recalculated by the one instance only.
        /// Other UI elements can use this value for calculating their zoom value.</remarks>
        /// <value>The calculated zoom factor.</value>
        double CalculatedZoomFactor { get; }

        /// <summary>
        /// Gets a reverse zoom factor to revert zooming of UI elements to make them nonscaling on the monitor depending
        /// of current resolution, DPI and other scaling effects.
        /// </summary>
        /// <remarks>
        /// This property is for zooming <see cref="T:System.Windows.Controls.Image"/> elements (or other nonvector based elements like Rectangle)
        /// to avoid pixelisation effects caused of scaling.
        /// </remarks>
        /// <value>The calculated reverse zoom factor.</value>
        double ReverseZoomFactor { get; }
    }
}
