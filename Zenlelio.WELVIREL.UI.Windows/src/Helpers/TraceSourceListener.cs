using System;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Allows the subscription of Wpf Binding-Errors to an Action.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TraceSourceListener
    {
        /// <summary>
        /// Initializes static members of the <see cref="TraceSourceListener"/> class.
        /// </summary>
        static TraceSourceListener()
        {
            // Refresh is required before the binding trace source reports anything, which is why
            // it runs before any listener is registered.
            PresentationTraceSources.Refresh();
        }

        /// <summary>
        /// Registers a TraceListener with <see cref="Exception"/>.
        /// </summary>
        [DebuggerStepThrough]
        public static IDisposable Register(TraceSource traceSource = null)
        {
            return Register<Exception>(traceSource);
        }

        /// <summary>
        /// Registers a TraceListener with <see cref="Exception"/> type.
        /// </summary>
        /// <typeparam name="TException">Type of exception that will be thrown.</typeparam>
        [DebuggerStepThrough]
        public static IDisposable Register<TException>(TraceSource traceSource = null)
            where TException : Exception
        {
            // The exception type must have either a string constructor or a parameterless one. The
            // string form is preferred so the trace text becomes the message.
            bool isWithMsg = typeof(TException).GetConstructor(new Type[] { typeof(string) }) != null;
            if (!isWithMsg)
            {
                if (typeof(TException).GetConstructor(Type.EmptyTypes) == null)
                {
                    throw new ArgumentException("Given exception type should contain default constructor or constructor with string parameter.");
                }
            }

            // The exception is thrown inside the listener, so it surfaces from the code that wrote
            // the binding trace.
            return Register(message => { throw (isWithMsg) ? Activator.CreateInstance(typeof(TException), message) as TException : Activator.CreateInstance(typeof(TException)) as TException; }, traceSource);
        }

        /// <summary>
        /// Generate a TraceListener with given Action.
        /// </summary>
        /// <param name="action">The action that should be performed, when Wpf throws a Binding-Error.</param>
        /// <param name="traceSource">The TraceSource (default is <see cref="PresentationTraceSources.DataBindingSource"/>).</param>
        [DebuggerStepThrough]
        public static IDisposable Register(Action<string> action, TraceSource traceSource = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // With no source given, the listener attaches to the WPF data-binding trace source.
            return new TraceListenerInt(traceSource ?? PresentationTraceSources.DataBindingSource, action);
        }

        /// <summary>
        /// Gets the current Level of the specified TraceSource (default is <see cref="PresentationTraceSources.DataBindingSource"/>).
        /// </summary>
        [DebuggerStepThrough]
        public static SourceLevels GetLevel(TraceSource traceSource = null)
        {
            return (traceSource ?? PresentationTraceSources.DataBindingSource).Switch.Level;
        }

        /// <summary>
        /// Sets the level of the specified TraceSource (default is <see cref="PresentationTraceSources.DataBindingSource"/>).
        /// </summary>
        [DebuggerStepThrough]
        public static void SetLevel(SourceLevels level, TraceSource traceSource = null)
        {
            (traceSource ?? PresentationTraceSources.DataBindingSource).Switch.Level = level;
        }

        /// <summary>
        /// Adding the listener happens in the constructor and removing it happens on dispose, so
        /// the registration lasts exactly as long as the returned object.
        /// </summary>
        private class TraceListenerInt : TraceListener, IDisposable
        {
            private readonly Action<string> _Action;
            private readonly Action _DisposeAction;
            private readonly StringBuilder _Buffer = new StringBuilder();

            public TraceListenerInt(TraceSource traceSource, Action<string> action)
            {
                _Action = action;
                _DisposeAction = () => traceSource.Listeners.Remove(this);
                traceSource.Listeners.Add(this);
            }

            void IDisposable.Dispose()
            {
                _DisposeAction();
                Dispose();
            }

            public override void Write(string message)
            {
                // Trace output can arrive in pieces, so partial writes are buffered until
                // WriteLine completes the message.
                _Buffer.Append(message);
            }

            public override void WriteLine(string message)
            {
                _Buffer.Append(message);
                // The action gets the whole buffered line, and the buffer is cleared afterwards so
                // messages do not run together.
                _Action(_Buffer.ToString());
                _Buffer.Clear();
            }
        }
    }
}
