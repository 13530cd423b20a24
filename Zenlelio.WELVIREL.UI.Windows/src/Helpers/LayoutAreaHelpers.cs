namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    using Enumerations;

    /// <summary>
    /// Hierarchy bits are treated as one exclusive group: an area belongs to at most one hierarchy,
    /// so these helpers replace or clear them together rather than bit by bit.
    /// </summary>
    public static class LayoutAreaHelpers
    {
        /// <summary>
        /// Determines whether specified flags are all marked within this object.
        /// </summary>
        public static bool CheckFlags(this EUILayoutAreaType value, EUILayoutAreaType flagsToCheck)
        {
            // If no flags are to be checked.
            if (flagsToCheck == 0)
            {
                return true;
            }

            // If a hierarchy is to be checked, then the area has to be in exactly that hierarchy
            EUILayoutAreaType hierarchies = flagsToCheck & EUILayoutAreaType.AllHierarchies;
            // A hierarchy request must match the value's whole hierarchy group exactly, so asking
            // for one hierarchy fails when the value carries a different or an extra one.
            if (hierarchies != 0 && hierarchies != (value & EUILayoutAreaType.AllHierarchies))
            {
                return false;
            }

            return (value & flagsToCheck) == flagsToCheck;
        }

        /// <summary>
        /// Sets specific flags marked within this object.
        /// </summary>
        public static EUILayoutAreaType SetFlags(this EUILayoutAreaType value, EUILayoutAreaType flagsToSet)
        {
            if (flagsToSet == 0)
            {
                return value;
            }

            if ((flagsToSet & EUILayoutAreaType.AllHierarchies) != 0)
            {
                // Setting any hierarchy first clears every hierarchy bit, so the result never
                // holds two hierarchies at once.
                value &= ~EUILayoutAreaType.AllHierarchies;
            }

            return value | flagsToSet;
        }

        /// <summary>
        /// Resets specific flags marked within this object.
        /// </summary>
        public static EUILayoutAreaType ResetFlags(this EUILayoutAreaType value, EUILayoutAreaType flagsToReset)
        {
            if (flagsToReset == 0)
            {
                return value;
            }

            // Get and set an automatism
            if ((flagsToReset & EUILayoutAreaType.AllHierarchies) != 0)
            {
                // Resetting one hierarchy bit widens the mask to all hierarchy bits, so no partial
                // hierarchy is left behind.
                flagsToReset |= EUILayoutAreaType.AllHierarchies;
            }

            return value & ~flagsToReset;
        }
    }
}
