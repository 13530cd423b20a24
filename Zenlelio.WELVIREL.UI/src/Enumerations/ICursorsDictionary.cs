using System.Collections.Generic;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Enumerations
{

    /// <summary>
    /// Read-only map holding one cursor for every <see cref="EUICursors"/> value.
    /// </summary>
    public interface ICursorsDictionary : IReadOnlyDictionary<EUICursors, Cursor>
    {
    } // interface ICursorsDictionary

} // namespace Zenlelio.WELVIREL.UI.Enumerations
