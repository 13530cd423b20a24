/*
 * RankValues turns an object array into UILayerAutoStateStates, with a settable Layer enum and a
 * read-only user layer appearance.
 */
using System;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal interface IUILayerAutoState
    {
        UILayerAutoStateStates RankValues(object[] values);

        Enum Layer { get; set; }

        UILayerAppearance UserLayerAppearance { get; }
    }
}
