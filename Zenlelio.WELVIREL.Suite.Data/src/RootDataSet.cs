/*
 * Top-level container of three string-keyed dictionaries: software versions, local release notes
 * and icons. Either constructor rejects a null argument with ArgumentNullException. The first
 * keeps the dictionaries passed in; the second builds new ones from key-value pairs. GenerateKey
 * builds the composite keys from software name, major version, version and an optional value name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class RootDataSet : Data, System.IEquatable<RootDataSet>
    {
        /// <summary>
        /// Key parts are joined with this single character, and a key stays unambiguous only while
        /// no part contains it.
        /// </summary>
        private const char _KEY_PARTS_SEPARATOR = 'ÿ';

        public RootDataSet(DictionaryData<SoftwareDataSet> softwareDictionary, DictionaryData<LocalReleaseNotesDataSet> localReleaseNotesDictionary, DictionaryData<IconDataSet> iconDictionary)
        {
            // Stores the caller's instances, so later changes made through those references show
            // up here too.
            SoftwareDictionary = softwareDictionary ?? throw new System.ArgumentNullException(nameof(softwareDictionary));
            LocalReleaseNotesDictionary = localReleaseNotesDictionary ?? throw new System.ArgumentNullException(nameof(localReleaseNotesDictionary));
            IconDictionary = iconDictionary ?? throw new System.ArgumentNullException(nameof(iconDictionary));
        }

        public RootDataSet(IEnumerable<KeyValuePair<string, SoftwareDataSet>> softwareList, IEnumerable<KeyValuePair<string, LocalReleaseNotesDataSet>> localReleaseNotesList, IEnumerable<KeyValuePair<string, IconDataSet>> iconList)
        {
            // ToDictionary throws ArgumentException on a duplicate key and ArgumentNullException
            // on a null key. A null list skips it through ?. and reaches the throw.
            SoftwareDictionary = new(softwareList?.ToDictionary(pair => pair.Key, pair => pair.Value) ?? throw new System.ArgumentNullException(nameof(softwareList)));
            LocalReleaseNotesDictionary = new(localReleaseNotesList?.ToDictionary(pair => pair.Key, pair => pair.Value) ?? throw new System.ArgumentNullException(nameof(localReleaseNotesList)));
            IconDictionary = new(iconList?.ToDictionary(pair => pair.Key, pair => pair.Value) ?? throw new System.ArgumentNullException(nameof(iconList)));
        }

        public bool Equals(RootDataSet other) => Equals((object)other);

        /// <summary>
        /// Each part is followed by the separator, so the key always ends with one. Example: name
        /// A, major version 1, version 1.2 and no value name give A, 1 and 1.2, each followed by
        /// the separator.
        /// </summary>
        public static string GenerateKey(string softwareName, string majorVersion, string version, string valueName = "") => $"{softwareName}{_KEY_PARTS_SEPARATOR}{majorVersion}{_KEY_PARTS_SEPARATOR}{version}{_KEY_PARTS_SEPARATOR}{valueName}";

        public DictionaryData<SoftwareDataSet> SoftwareDictionary { get; }

        public DictionaryData<LocalReleaseNotesDataSet> LocalReleaseNotesDictionary { get; }

        public DictionaryData<IconDataSet> IconDictionary { get; }
    }
}
