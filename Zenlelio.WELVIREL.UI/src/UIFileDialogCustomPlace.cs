using System;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    ///     Custom place for <see cref="UIFileDialogViewModel"/> instance.
    /// </summary>
    public sealed class UIFileDialogCustomPlace
    {
        /// <summary>
        ///     Gets the GUID of the know folder to be used as a custom place.
        /// </summary>
        public Guid KnownFolder { get; }

        /// <summary>
        ///     Gets the path to the folder to be used as a custom place.
        /// </summary>
        public string Path { get; }

        /// <summary>
        ///     Creates a new <see cref="UIFileDialogCustomPlace"/> instance with the specified
        ///     known folder GUID.
        /// </summary>
        public UIFileDialogCustomPlace(Guid knownFolder)
        {
            // A known-folder place has a null Path.
            KnownFolder = knownFolder;
            Path = null;
        }

        /// <summary>
        ///     Creates a new <see cref="UIFileDialogCustomPlace"/> instance with the specified
        ///     path value.
        /// </summary>
        public UIFileDialogCustomPlace(string path)
        {
            KnownFolder = Guid.Empty;
            // A path place has KnownFolder equal to Guid.Empty. The path is not checked here.
            Path = path;
        }
    }
}
