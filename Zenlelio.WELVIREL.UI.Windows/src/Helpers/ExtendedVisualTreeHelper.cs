using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Walks the visual tree up and down; where an element has no visual parent (content elements,
    /// popup roots) the logical parent is taken. The searches up never return the start element.
    /// </summary>
    public static class ExtendedVisualTreeHelper
    {
        /// <summary>
        /// Visual parent, else logical parent.
        /// </summary>
        public static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            DependencyObject parent = element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }

        /// <summary>
        /// Nearest ancestor of type T.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject reference) where T : DependencyObject
        {
            for (var parent = GetParent(reference); parent != null; parent = GetParent(parent))
            {
                if (parent is T match)
                {
                    return match;
                }
            }

            return null;
        }

        /// <summary>
        /// The ancestor of the given type (or a type derived from it) at the given level: level 1 is
        /// the nearest one.
        /// </summary>
        public static DependencyObject FindAncestor(this DependencyObject reference, Type ancestorType, int level = 1)
        {
            int found = 0;
            for (var parent = GetParent(reference); parent != null; parent = GetParent(parent))
            {
                if (ancestorType.IsInstanceOfType(parent) && ++found >= level)
                {
                    return parent;
                }
            }

            return null;
        }

        /// <summary>
        /// Nearest ancestor of the given type; with includeDerivedTypes false the type must match exactly.
        /// </summary>
        public static DependencyObject FindVisualParent(this DependencyObject reference, Type parentType, bool includeDerivedTypes = true)
        {
            for (var parent = GetParent(reference); parent != null; parent = GetParent(parent))
            {
                if (IsOfType(parent, parentType, includeDerivedTypes))
                {
                    return parent;
                }
            }

            return null;
        }

        /// <summary>
        /// Nearest ancestor with the given name.
        /// </summary>
        public static DependencyObject FindVisualParent(this DependencyObject reference, string name)
        {
            for (var parent = GetParent(reference); parent != null; parent = GetParent(parent))
            {
                if (parent is FrameworkElement element && element.Name == name)
                {
                    return parent;
                }
            }

            return null;
        }

        /// <summary>
        /// First descendant (depth first) of the given type; with includeDerivedTypes false the type must match exactly.
        /// </summary>
        public static DependencyObject FindVisualChild(this DependencyObject reference, Type childType, bool includeDerivedTypes = false)
        {
            foreach (var child in GetDescendants(reference))
            {
                if (IsOfType(child, childType, includeDerivedTypes))
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// First descendant (depth first) with the given name.
        /// </summary>
        public static DependencyObject FindVisualChild(this DependencyObject reference, string name)
        {
            foreach (var child in GetDescendants(reference))
            {
                if (child is FrameworkElement element && element.Name == name)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// All descendants of type T, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject reference) where T : DependencyObject
        {
            foreach (var child in GetDescendants(reference))
            {
                if (child is T match)
                {
                    yield return match;
                }
            }
        }

        private static bool IsOfType(DependencyObject element, Type type, bool includeDerivedTypes)
        {
            return includeDerivedTypes ? type.IsInstanceOfType(element) : element.GetType() == type;
        }

        private static IEnumerable<DependencyObject> GetDescendants(DependencyObject reference)
        {
            if (reference == null || !(reference is Visual || reference is Visual3D))
            {
                yield break;
            }

            int count = VisualTreeHelper.GetChildrenCount(reference);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(reference, i);
                yield return child;

                foreach (var descendant in GetDescendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
