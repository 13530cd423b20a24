/*
 * Turns a resource dictionary and its merged dictionaries into one sequence: the given dictionary
 * comes first, followed by what Flatten yields from its merged dictionaries, using each
 * dictionary's MergedDictionaries as its children. A null dictionary yields an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ResourceDictionaryHelpers
    {
        /// <summary>
        /// Sets the resource dictionaries as list instead of tree.
        /// </summary>
        public static IEnumerable<ResourceDictionary> TreeToList(this ResourceDictionary dictionary)
        {
            if (dictionary != null)
            {
                return new ResourceDictionary[] { dictionary }.Concat(dictionary.MergedDictionaries.Flatten(rd => rd.MergedDictionaries));
            }

            return Enumerable.Empty<ResourceDictionary>();
        }
    }
}
