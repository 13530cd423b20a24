/*
 * Translates cursor identifiers into the stock WPF Cursor objects exposed by the Cursors class.
 * One overload maps a CursorType value straight to its Cursors property and throws for anything it
 * doesn't match. The other maps the application's EUICursors values onto the CursorType member of
 * the same name and hands off to the first overload. That second overload returns null for
 * unmatched values instead of throwing, so callers using the EUICursors form must be ready for a
 * null result.
 */
#region using

using Zenlelio.WELVIREL.UI.Enumerations;

using System;
using System.Windows;
using System.Windows.Input;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Defines helper methods for cursors.
    /// </summary>
    internal static class UICursorsHelpers
    {
        /// <summary>
        /// Gets the enumeration value for the system cursor.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        /// <returns>The enumeration value for the system cursor.</returns>
        public static Cursor GetSystemCursor(CursorType cursor)
        {
            // Each named case returns the cursor exposed by the matching Cursors property, so no
            // cursor is built here and the choice of cursor comes entirely from the library.
            switch (cursor)
            {
                case CursorType.Arrow:
                    {
                        return Cursors.Arrow;
                    }

                case CursorType.AppStarting:
                    {
                        return Cursors.AppStarting;
                    }

                case CursorType.ArrowCD:
                    {
                        return Cursors.ArrowCD;
                    }

                case CursorType.Cross:
                    {
                        return Cursors.Cross;
                    }

                case CursorType.Hand:
                    {
                        return Cursors.Hand;
                    }

                case CursorType.Help:
                    {
                        return Cursors.Help;
                    }

                case CursorType.IBeam:
                    {
                        return Cursors.IBeam;
                    }

                case CursorType.No:
                    {
                        return Cursors.No;
                    }

                // None is a named member like the others and resolves to a real Cursor object that
                // shows no pointer, not to a null reference.
                case CursorType.None:
                    {
                        return Cursors.None;
                    }

                case CursorType.Pen:
                    {
                        return Cursors.Pen;
                    }

                case CursorType.ScrollAll:
                    {
                        return Cursors.ScrollAll;
                    }

                case CursorType.ScrollE:
                    {
                        return Cursors.ScrollE;
                    }

                case CursorType.ScrollN:
                    {
                        return Cursors.ScrollN;
                    }

                case CursorType.ScrollNE:
                    {
                        return Cursors.ScrollNE;
                    }

                case CursorType.ScrollNS:
                    {
                        return Cursors.ScrollNS;
                    }

                case CursorType.ScrollNW:
                    {
                        return Cursors.ScrollNW;
                    }

                case CursorType.ScrollS:
                    {
                        return Cursors.ScrollS;
                    }

                case CursorType.ScrollSE:
                    {
                        return Cursors.ScrollSE;
                    }

                case CursorType.ScrollSW:
                    {
                        return Cursors.ScrollSW;
                    }

                case CursorType.ScrollW:
                    {
                        return Cursors.ScrollW;
                    }

                case CursorType.ScrollWE:
                    {
                        return Cursors.ScrollWE;
                    }

                case CursorType.SizeAll:
                    {
                        return Cursors.SizeAll;
                    }

                case CursorType.SizeNESW:
                    {
                        return Cursors.SizeNESW;
                    }

                case CursorType.SizeNS:
                    {
                        return Cursors.SizeNS;
                    }

                case CursorType.SizeNWSE:
                    {
                        return Cursors.SizeNWSE;
                    }

                case CursorType.SizeWE:
                    {
                        return Cursors.SizeWE;
                    }

                case CursorType.UpArrow:
                    {
                        return Cursors.UpArrow;
                    }

                case CursorType.Wait:
                    {
                        return Cursors.Wait;
                    }

                // This is reached only by a value that none of the cases above names, such as an
                // integer cast to CursorType. Unlike the EUICursors overload, this path throws
                // rather than returning null.
                default:
                    {
                        throw new ArgumentException(nameof(cursor));
                    }
            }
        }

        /// <summary>
        /// Gets the enumeration value for the system cursor.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        /// <returns>The enumeration value for the system cursor.</returns>
        public static Cursor GetSystemCursor(EUICursors cursor)
        {
            // Translation is purely by name: each EUICursors case below passes the same-named
            // CursorType to the other overload. Both switches must therefore gain a case when a
            // cursor is added, or the new value ends in the default branch.
            switch (cursor)
            {
                case EUICursors.Arrow:
                    {
                        // Delegating keeps the choice of the actual Cursor object in one place,
                        // for example EUICursors.Arrow to CursorType.Arrow to Cursors.Arrow.
                        return GetSystemCursor(CursorType.Arrow);
                    }

                case EUICursors.AppStarting:
                    {
                        return GetSystemCursor(CursorType.AppStarting);
                    }

                case EUICursors.ArrowCD:
                    {
                        return GetSystemCursor(CursorType.ArrowCD);
                    }

                case EUICursors.Cross:
                    {
                        return GetSystemCursor(CursorType.Cross);
                    }

                case EUICursors.Hand:
                    {
                        return GetSystemCursor(CursorType.Hand);
                    }

                case EUICursors.Help:
                    {
                        return GetSystemCursor(CursorType.Help);
                    }

                case EUICursors.IBeam:
                    {
                        return GetSystemCursor(CursorType.IBeam);
                    }

                case EUICursors.No:
                    {
                        return GetSystemCursor(CursorType.No);
                    }

                // EUICursors.None still yields a real Cursor, the invisible one, so a hidden
                // pointer is expressed by this case and not by the null returned below.
                case EUICursors.None:
                    {
                        return GetSystemCursor(CursorType.None);
                    }

                case EUICursors.Pen:
                    {
                        return GetSystemCursor(CursorType.Pen);
                    }

                case EUICursors.ScrollAll:
                    {
                        return GetSystemCursor(CursorType.ScrollAll);
                    }

                case EUICursors.ScrollE:
                    {
                        return GetSystemCursor(CursorType.ScrollE);
                    }

                case EUICursors.ScrollN:
                    {
                        return GetSystemCursor(CursorType.ScrollN);
                    }

                case EUICursors.ScrollNE:
                    {
                        return GetSystemCursor(CursorType.ScrollNE);
                    }

                case EUICursors.ScrollNS:
                    {
                        return GetSystemCursor(CursorType.ScrollNS);
                    }

                case EUICursors.ScrollNW:
                    {
                        return GetSystemCursor(CursorType.ScrollNW);
                    }

                case EUICursors.ScrollS:
                    {
                        return GetSystemCursor(CursorType.ScrollS);
                    }

                case EUICursors.ScrollSE:
                    {
                        return GetSystemCursor(CursorType.ScrollSE);
                    }

                case EUICursors.ScrollSW:
                    {
                        return GetSystemCursor(CursorType.ScrollSW);
                    }

                case EUICursors.ScrollW:
                    {
                        return GetSystemCursor(CursorType.ScrollW);
                    }

                case EUICursors.ScrollWE:
                    {
                        return GetSystemCursor(CursorType.ScrollWE);
                    }

                case EUICursors.SizeAll:
                    {
                        return GetSystemCursor(CursorType.SizeAll);
                    }

                case EUICursors.SizeNESW:
                    {
                        return GetSystemCursor(CursorType.SizeNESW);
                    }

                case EUICursors.SizeNS:
                    {
                        return GetSystemCursor(CursorType.SizeNS);
                    }

                case EUICursors.SizeNWSE:
                    {
                        return GetSystemCursor(CursorType.SizeNWSE);
                    }

                case EUICursors.SizeWE:
                    {
                        return GetSystemCursor(CursorType.SizeWE);
                    }

                case EUICursors.UpArrow:
                    {
                        return GetSystemCursor(CursorType.UpArrow);
                    }

                case EUICursors.Wait:
                    {
                        return GetSystemCursor(CursorType.Wait);
                    }

                // Values not named above, for instance an integer cast to EUICursors, leave the
                // switch here instead of throwing, so the first overload's exception path is never
                // reached from this method.
                default:
                    {
                        break;
                    }
            }

            // Null signals an EUICursors value with no mapping; it differs from the invisible
            // cursor returned for None, and callers assigning the result to a Cursor property
            // should check for it.
            return null;
        }
    }
}
