/*
 * Resolves a dotted property path into a list of PropertyId links, where each link's container is
 * the value read from the previous link. Reads and writes use the last link, with optional indexer
 * parameters. Each link's change notification is forwarded as ChainChanged with a Reset argument,
 * so a consumer learns that any step of the path changed. If an intermediate value is null, the
 * chain stops at that link and is marked truncated, which blocks writes. Dispose unsubscribes from
 * every link and empties the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class PropertyChain : IEnumerable<PropertyId>, IDisposable
    {
        #region fields

        /// <summary>
        /// Raised with NotifyCollectionChangedEventArgs(Reset). The chain itself is not rebuilt, so
        /// its links still point at the old containers.
        /// </summary>
        public event EventHandler ChainChanged;

        private readonly List<PropertyId> _Chain = new List<PropertyId>();

        /// <summary>
        /// Set when an intermediate value was null during creation. The last link is then not the
        /// target property.
        /// </summary>
        private bool _IsTruncated;

        #endregion fields

        #region constructors

        /// <summary>
        /// Constructor for internal purposes.
        /// </summary>
        protected PropertyChain()
        {
        }

        #endregion constructors

        #region resource management

        public void Dispose()
        {
            _Chain.ForEach(item => { item.PropertyChanged -= OnPropertyChanged; });
            _Chain.Clear();
        }

        #endregion resource management

        #region static creation and access methods

        public static object GetValue(object container, System.Windows.PropertyPath path)
        {
            // Builds a temporary chain just for one read and disposes it afterwards, releasing its
            // listeners.
            using (var chain = Create(container, path))
            {
                return chain?[path.PathParameters];
            }
        }

        /// <summary>
        /// Evaluates a complete property path / binding path.
        /// </summary>
        /// <param name="container"> root container for the path, maybe null for access to static members </param>
        /// <param name="path">string path in form: WeiterePath.ContainerPath.[Param0,Param1,...]</param>
        public static PropertyChain Create(object container, System.Windows.PropertyPath path)
        {
            return Create(container, path?.Path);
        }

        /// <summary>
        /// Gets the enumerator value.
        /// </summary>        
        public IEnumerator<PropertyId> GetEnumerator()
        {
            return _Chain.GetEnumerator();
        }

        /// <summary>
        /// Example: path "A.B.C" on root r gives link (r,"A"), then recurses on r.A with "B.C" and
        /// on r.A.B with "C", for three links. If r.A is null, only link A exists and the chain is
        /// truncated.
        /// </summary>
        private static PropertyChain Create(object container, string path)
        {
            var chain = new PropertyChain();

            if (string.IsNullOrWhiteSpace(path))
            {
                // An empty path gives one nameless link, whose value is the container itself.
                chain.Add(new PropertyId(container));
            }
            else
            {
                var iDot = path.IndexOf('.', StringComparison.InvariantCulture);
                var subPath = (iDot < 0) ? path : path.Substring(0, iDot);
                var item = new PropertyId(container, subPath);
                chain.Add(item);

                if (iDot >= 0)
                {
                    // Passing null makes the link use the parameters parsed from its own bracket
                    // segment.
                    var subContainer = item.GetValue(null);
                    if (subContainer != null)
                    {
                        chain.Add(Create(subContainer, path.Substring(iDot + 1)));
                    }
                    else
                    {
                        chain._IsTruncated = true;
                    }
                }
            }

            return chain;
        }

        #endregion static creation and access methods

        #region item management

        private void Add(PropertyId item)
        {
            _Chain.Add(item);
            item.PropertyChanged += OnPropertyChanged;
        }

        private void Add(PropertyChain chain)
        {
            // The sub-chain's links are subscribed again here, and its truncation flag is
            // propagated upward.
            chain._Chain.ForEach(Add);
            _IsTruncated |= chain._IsTruncated;
        }

        #endregion item management

        #region event handling

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (ChainChanged != null)
            {
                // Finds the first link whose container is the sender. First throws if none
                // matches, and when a container appears in several links only the first is
                // checked.
                var name = _Chain.First(i => i.Container == sender).Name;

                // A nameless link stands for a whole container, so any property change on it
                // counts.
                if (string.IsNullOrWhiteSpace(name) ||
                    name == args.PropertyName)
                {
                    ChainChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        #endregion event handling

        #region static accessor property

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public object this[System.Collections.IEnumerable parameters]
        {
            get
            {
                // Parameters are normalized to an object array. An empty set becomes null below,
                // so the last link falls back to its own parsed parameters.
                var pa = parameters != null
                        ? (parameters as IEnumerable<object> ?? parameters.Cast<object>()).ToArray()
                        : null;  

                return _Chain.LastOrDefault()?.GetValue(pa?.Length > 0 ? pa : null);
            }
            set
            {
                var pa = parameters != null
                        ? (parameters as IEnumerable<object> ?? parameters.Cast<object>()).ToArray()
                        : null;
                // Writes are dropped when truncated, since the last link is then an intermediate
                // property and not the target.
                if (!_IsTruncated)
                {
                    _Chain.LastOrDefault()?.SetValue(value, pa?.Length > 0 ? pa : null);
                }
            }
        }

        #endregion static accessor property

        #region public properties

        /// <summary>
        /// Null when the chain is empty, for example after Dispose, or when the last property can't
        /// be found.
        /// </summary>
        public Type PropertyType => _Chain.LastOrDefault()?.PropertyType;

        #endregion public properties
    }
}
