/*
 * Loads each source Uri only once per process. The first instance given a Uri loads it and is
 * stored in a static cache; later instances given an equal Uri merge the cached instance instead
 * of loading their own copy. Reset empties the cache, after which the next instance for a Uri
 * loads it again, while dictionaries that were already merged stay merged.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly Dictionary<Uri, ResourceDictionary> _SharedDictionaries = new Dictionary<Uri, ResourceDictionary>();
        private Uri _SourceUri;

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public static void Reset()
        {
            _SharedDictionaries.Clear();
        }

        /// <summary>
        /// Gets or sets <see cref="Uri"/> property.
        /// </summary>
        public Uri Source
        {
            get
            {
                return _SourceUri;
            }

            set
            {
                // Avoid this instance to change the Source at design time, otherwise we get an error
                if (ApplicationResources.IsInDesignMode)
                {
                    // In design mode only the remembered Uri changes. base.Source is never set
                    // here, so nothing is loaded or cached, and a Uri that cannot be rebuilt falls
                    // back to base.Source.
                    try
                    {
                        _SourceUri = new Uri(value.OriginalString, value.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
                    }
                    catch
                    {
                        _SourceUri = base.Source;
                    }
                }
                else
                {
                    try
                    {
                        _SourceUri = new Uri(value.OriginalString, value.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
                    }
                    catch
                    {
                        // Workaround to avoid 080131500 exception on executing
                    }

                    // The cache is keyed by the Uri as given, so a relative and an absolute Uri
                    // for the same file are different keys.
                    if (!_SharedDictionaries.ContainsKey(value))
                    {
                        _SharedDictionaries.Add(base.Source = value, this);
                    }
                    else
                    {
                        MergedDictionaries.Add(_SharedDictionaries[value]);
                    }
                }
            }
        }
    }
}
