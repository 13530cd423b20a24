/*
 * A ScrollBar that calls an overridable, empty OnUnloaded hook on each Unloaded event. Dispose
 * runs synchronously on the control's dispatcher, removes the event handler and calls the hook
 * once more with null arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	public class UIScrollBar : ScrollBar, IDisposable
    {
        public enum LayerDefault
        {
            BgFill,
            BgHandle,
            BgBar
        }
        public UIScrollBar()
        {
            Unloaded += OnUnloaded;
        }

        protected virtual void OnUnloaded( object sender, RoutedEventArgs e )
        {
            ;
        }

        public void Dispose()
        {
            Dispatcher?.Invoke( new Action( () => {
                Unloaded -= OnUnloaded;
                OnUnloaded( this, null );
            } ) );
		}
	}
}
