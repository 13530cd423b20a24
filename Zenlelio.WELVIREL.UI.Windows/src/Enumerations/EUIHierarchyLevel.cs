namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the hierarchy level of a component and thereby determines the appearance.Selection.
    /// </summary>
    public enum EUIHierarchyLevel
    {
        /// <summary>
        /// Undefined uses no hierarchy level, no appearance will be changed.
        /// </summary>
        Undefined,
        /// <summary>
        /// First hierarchy level.
        /// </summary>
        First,
        /// <summary>
        /// Second hierarchy level.
        /// </summary>
        Second,
        /// <summary>
        /// Third hierarchy level.
        /// </summary>
        Third,
        /// <summary>
        /// Fourth hierarchy level.
        /// </summary>
        Fourth
    }
}
