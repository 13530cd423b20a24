/*
 * Builds one static table that maps each EUICursors value to a Cursor when the class is first
 * used, and serves every cursor from it. Each entry is loaded from an embedded resource below the
 * active theme's CursorsBasePath, trying ".cur" before ".ani". It falls back to a system cursor
 * and throws if neither exists. The named properties all index that table, so repeated reads
 * return the same instance. GetAsBitmapSource decodes a new image from the ".png" resource on each
 * call. The theme path is read while the table is built, so cursors reflect the theme active at
 * first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    ///     This class gives easy access to the cursors.
    /// </summary>
    public static partial class UICursors
    {
        /// <summary>
        /// Built during type initialization, so an exception from any single cursor load surfaces
        /// as a TypeInitializationException and leaves the whole class unusable.
        /// </summary>
        private static readonly CursorsDictionary _Dictionary = new CursorsDictionary();

        /// <summary>
        /// Extension method on the enum; returns a new image on each call, or null when no ".png"
        /// resource exists for the value.
        /// </summary>
        public static System.Windows.Media.ImageSource GetAsBitmapSource(this EUICursors cursorType)
        {
            return _Dictionary.GetCursorAsImageSource(cursorType);
        }

        /// <summary>
        /// Exposed as the interface so callers can enumerate and look up cursors but not change the
        /// table; UICursorService relies on it for both directions of its mapping.
        /// </summary>
        public static ICursorsDictionary Dictionary => _Dictionary;

        /// <summary>
        /// Like every property below, this indexes the prebuilt table, so it returns the same
        /// Cursor object each time and costs only a lookup.
        /// </summary>
        public static Cursor None => Dictionary[EUICursors.None];

        public static Cursor No => Dictionary[EUICursors.No];

        public static Cursor Arrow => Dictionary[EUICursors.Arrow];

        public static Cursor AppStarting => Dictionary[EUICursors.AppStarting];

        public static Cursor Cross => Dictionary[EUICursors.Cross];

        public static Cursor Help => Dictionary[EUICursors.Help];

        public static Cursor IBeam => Dictionary[EUICursors.IBeam];

        public static Cursor SizeAll => Dictionary[EUICursors.SizeAll];

        public static Cursor SizeNESW => Dictionary[EUICursors.SizeNESW];

        public static Cursor SizeNS => Dictionary[EUICursors.SizeNS];

        public static Cursor SizeNWSE => Dictionary[EUICursors.SizeNWSE];

        public static Cursor SizeWE => Dictionary[EUICursors.SizeWE];

        public static Cursor UpArrow => Dictionary[EUICursors.UpArrow];

        public static Cursor Wait => Dictionary[EUICursors.Wait];

        public static Cursor Hand => Dictionary[EUICursors.Hand];

        public static Cursor Pen => Dictionary[EUICursors.Pen];

        public static Cursor ScrollNS => Dictionary[EUICursors.ScrollNS];

        public static Cursor ScrollWE => Dictionary[EUICursors.ScrollWE];

        public static Cursor ScrollAll => Dictionary[EUICursors.ScrollAll];

        public static Cursor ScrollN => Dictionary[EUICursors.ScrollN];

        public static Cursor ScrollS => Dictionary[EUICursors.ScrollS];

        public static Cursor ScrollW => Dictionary[EUICursors.ScrollW];

        public static Cursor ScrollE => Dictionary[EUICursors.ScrollE];

        public static Cursor ScrollNW => Dictionary[EUICursors.ScrollNW];

        public static Cursor ScrollNE => Dictionary[EUICursors.ScrollNE];

        public static Cursor ScrollSW => Dictionary[EUICursors.ScrollSW];

        public static Cursor ScrollSE => Dictionary[EUICursors.ScrollSE];

        public static Cursor ArrowCD => Dictionary[EUICursors.ArrowCD];

        public static Cursor Add => Dictionary[EUICursors.Add];

        public static Cursor DefineFocusPoint => Dictionary[EUICursors.DefineFocusPoint];

        /// <summary>
        /// Hidden from editor completion only; it still resolves like the others.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Cursor DefineObject => Dictionary[EUICursors.DefineObject];

        public static Cursor DefineROI => Dictionary[EUICursors.DefineROI];

        public static Cursor Invert => Dictionary[EUICursors.Invert];

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Cursor NewElement => Dictionary[EUICursors.NewElement];

        public static Cursor Remove => Dictionary[EUICursors.Remove];

        public static Cursor SetRotationCenter => Dictionary[EUICursors.SetRotationCenter];

        public static Cursor ZoomIn => Dictionary[EUICursors.ZoomIn];

        public static Cursor ZoomOut => Dictionary[EUICursors.ZoomOut];

        public static Cursor RotateMove => Dictionary[EUICursors.RotateMove];

        public static Cursor Working => Dictionary[EUICursors.Working];

        public static Cursor PanDefault => Dictionary[EUICursors.PanDefault];

        public static Cursor PanPressed => Dictionary[EUICursors.PanPressed];

        public static Cursor PitchYaw => Dictionary[EUICursors.PitchYaw];

        public static Cursor Slide => Dictionary[EUICursors.Slide];

        public static Cursor DragDown => Dictionary[EUICursors.DragDown];

        public static Cursor RotateW => Dictionary[EUICursors.RotateW];

        public static Cursor RotateE => Dictionary[EUICursors.RotateE];

        public static Cursor RotateN => Dictionary[EUICursors.RotateN];

        public static Cursor RotateS => Dictionary[EUICursors.RotateS];

        public static Cursor DefineFlag => Dictionary[EUICursors.DefineFlag];

        public static Cursor DefinePoint => Dictionary[EUICursors.DefinePoint];

        public static Cursor DefineBridge => Dictionary[EUICursors.DefineBridge];

        public static Cursor ReconstructEdgeCorner => Dictionary[EUICursors.ReconstructEdgeCorner];

        public static Cursor FillHole => Dictionary[EUICursors.FillHole];

        public static Cursor FillPartHole => Dictionary[EUICursors.FillPartHole];

        public static Cursor MoveZ => Dictionary[EUICursors.MoveZ];

        private class CursorsDictionary : ICursorsDictionary, IReadOnlyDictionary<EUICursors, Cursor>
        {
            private readonly ReadOnlyDictionary<EUICursors, Cursor> _DictionaryInt;
            public CursorsDictionary()
            {
                // Enum.GetValues yields one entry per named value, so two names sharing a value
                // would make ToDictionary throw on the duplicate key.
                _DictionaryInt = new ReadOnlyDictionary<EUICursors, Cursor>(
                    Enum.GetValues(typeof(EUICursors))
                        .Cast<EUICursors>()
                        .ToDictionary(cursor => cursor, GetCursor));
            }

            public System.Windows.Media.ImageSource GetCursorAsImageSource(EUICursors cursor)
            {
                // Passing true asks only for the ".png" resource, which has no ".cur" or ".ani"
                // fallback.
                var stream = GetCursorStream(cursor, true);
                if (stream == null)
                    return null;
                var img = new BitmapImage();
                // The image is decoded from the stream between BeginInit and EndInit.
                img.BeginInit();
                img.StreamSource = stream;
                img.EndInit();
                return img;
            }

            public bool ContainsKey(EUICursors key)
            {
                return _DictionaryInt.ContainsKey(key);
            }

            public bool TryGetValue(EUICursors key, out Cursor value)
            {
                return _DictionaryInt.TryGetValue(key, out value);
            }

            public IEnumerator<KeyValuePair<EUICursors, Cursor>> GetEnumerator()
            {
                return _DictionaryInt.GetEnumerator();
            }

            /// <summary>
            /// Resource names have the form CursorsBasePath + ".UI" + enum name + "." + extension,
            /// since string.Format writes an enum by its name; for EUICursors.ZoomIn that is
            /// "&lt;CursorsBasePath&gt;.UIZoomIn.cur". GetManifestResourceStream returns null for a
            /// missing name.
            /// </summary>
            private static Stream GetCursorStream(EUICursors cursor, bool asImageSource = false)
            {
                var format = ApplicationResources.Instance.ActiveTheme.CursorsBasePath + ".UI{0}.{1}";
                if (asImageSource)
                    return Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format(format, cursor, "png"));
                // An ".ani" resource is only read when no ".cur" exists for that value.
                return Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format(format, cursor, "cur")) ??
                       Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format(format, cursor, "ani"));
            }

            private Cursor GetCursor(EUICursors cursor)
            {
                var stream = GetCursorStream(cursor);
                Cursor cur = null;
                if (stream != null)
                {
                    cur = new Cursor(stream);
                }

                // Reached with null only when no embedded resource was found.
                if (cur == null)
                {
                    cur = UICursorsHelpers.GetSystemCursor(cursor);
                    if (cur == null)
                    {
                        // Thrown during the table build, so one value with neither a resource nor
                        // a system cursor stops every cursor in this class from loading.
                        throw new FileFormatException(
                            $"Wrong resource file format. The convention is: 'UI<EUICursors.[EnumName]>.cur' or 'UI<EUICursors.[EnumName]>.ani'. Example: the given value 'EUICursors.NewElement' would search for a resource file named 'UINewElement.cur' or '.ani'");
                    }
                }
                return cur;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Every defined enum value is a key, so only a cast number outside the enum throws
            /// KeyNotFoundException here.
            /// </summary>
            public Cursor this[EUICursors cursor] => _DictionaryInt[cursor];

            public IEnumerable<EUICursors> Keys => _DictionaryInt.Keys;

            public IEnumerable<Cursor> Values => _DictionaryInt.Values;

            /// <summary>
            /// Equals the number of values Enum.GetValues returned when the table was built.
            /// </summary>
            public int Count => _DictionaryInt.Count;
        }
    }
}
