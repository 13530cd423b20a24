/*
 * Internal, editor-hidden accessor that lets code read or replace the state container held by the
 * implementing object.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IUIControlStateContainerAccessor
    {

        IUIControlStateContainer StateContainer { get; set; }

    } // interface IUIControlStateContainerAccessor

} // namespace Zenlelio.WELVIREL.UI
