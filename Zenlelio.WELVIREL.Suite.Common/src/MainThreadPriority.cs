/*
 * Mirrors WPF DispatcherPriority as an enum of its own. Each member holds the integer of a
 * DispatcherPriority value, so casting back yields that priority. Inactive is 0, and Lowest and
 * StaAccess are aliases that share the values of SystemIdle and Normal.
 */
using System.Windows.Threading;

namespace Zenlelio.WELVIREL.Suite.Common
{
    public enum MainThreadPriority
    {
        Inactive = 0,
        SystemIdle = (int)DispatcherPriority.SystemIdle,
        ApplicationIdle = (int)DispatcherPriority.ApplicationIdle,
        ContextIdle = (int)DispatcherPriority.ContextIdle,
        Background = (int)DispatcherPriority.Background,
        Input = (int)DispatcherPriority.Input,
        Loaded = (int)DispatcherPriority.Loaded,
        Render = (int)DispatcherPriority.Render,
        /// <summary>
        /// Holds the same value as Render, so the two compare equal and a cast back yields
        /// DispatcherPriority.Render.
        /// </summary>
        ContentRendering = (int)DispatcherPriority.Render,
        DataBind = (int)DispatcherPriority.DataBind,
        Normal = (int)DispatcherPriority.Normal,
        Send = (int)DispatcherPriority.Send,
        Lowest = SystemIdle,
        StaAccess = Normal,
    }
}
