/*
 * Represents one step of a property path: a weakly held container, a property name and any string
 * parameters parsed from bracket syntax. Values are read and written through ICustomTypeDescriptor
 * when the container implements it, and otherwise through reflection on a public instance
 * property. A nameless link stands for the container itself. For containers implementing
 * INotifyPropertyChanged, a weak property listener registered for Name supplies the
 * PropertyChanged event. Equality is based on container and name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class PropertyId : IEquatable<PropertyId>, INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// Empty or null means the link stands for the container itself.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Held weakly so the link doesn't keep its container alive; Container turns null once the
        /// container is collected.
        /// </summary>
        private readonly WeakReference<object> _ContainerRef;
        /// <summary>
        /// Raw strings from the brackets, passed to the getter and setter unconverted.
        /// </summary>
        private readonly object[] _Parameters;
        private readonly IUIWeakPropertyEventListener _ContainerListener;
  
        #endregion fields

        #region constructor

        public PropertyId(object container, string path = null)
        {
            // The name is parsed first; a null container throws ArgumentNullException before
            // anything else is set.
            Name = container != null
                ? GetPropertyName(container, path, out _Parameters)
                : throw new ArgumentNullException(nameof(container));

            _ContainerRef = new WeakReference<object>(container);
            if (container is INotifyPropertyChanged notify)
            {
                // Each link owns its own listener. Subscribing to PropertyChanged on a link whose
                // container doesn't notify does nothing.
                _ContainerListener = new UIWeakEventListenerService().CreateWeakPropertyEventListener();
                _ContainerListener.Register(notify, Name);
            }
        }

        #endregion constructor

        #region event member

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (_ContainerListener != null)
                {
                    _ContainerListener.PropertyChanged += value;
                }
            }
            remove
            {
                if (_ContainerListener != null)
                {
                    _ContainerListener.PropertyChanged -= value;
                }
            }
        }

        #endregion event member

        #region equals, compare and convert

        public bool Equals(PropertyId other)
        {
            // Containers are compared with object.Equals. Two links whose containers were both
            // collected compare equal if their names match.
            return Equals(Container, other?.Container) && Equals(Name, other?.Name);
        }

        public override bool Equals(object obj)
        {
            return obj is PropertyId && Equals((PropertyId)obj);
        }

        public override int GetHashCode()
        {
            var value = Name.GetHashCode(StringComparison.InvariantCulture);

            return Container.GetHashCode() ^ value;
        }

        public override string ToString()
        {
            return Container + @"_" + Name;
        }

        #endregion equals, compare and convert

        #region public interface

        /// <summary>
        /// No name gives the container's runtime type. A custom type descriptor gives the
        /// descriptor's property type, or null if it has no such property. Otherwise the public
        /// instance property is looked up by reflection.
        /// </summary>
        public Type PropertyType => string.IsNullOrWhiteSpace(Name)
                                        ? Container.GetType()
                                        : Container is ICustomTypeDescriptor container
                                      ? container.GetProperties()[Name]?.PropertyType
                                      : Container.GetType()
                                                    .GetProperty(Name, BindingFlags.Instance | BindingFlags.Public)
                                                    ?.PropertyType;

        /// <summary>
        /// Reads through the type descriptor first. A null result there, from a missing property or
        /// a null value, falls back to reflection. Null parameters fall back to the parsed ones.
        /// </summary>
        public object GetValue(object[] parameters)
        {
            var container = Container;
            if (string.IsNullOrWhiteSpace(Name))
            {
                return container; 
            }

            if (parameters == null)
            {
                parameters = _Parameters;
            }

            var value = (container as ICustomTypeDescriptor)?.GetProperties()[Name]?.GetValue(container);
            if (value == null)
            {
                // A collected container, a missing property or one without a public getter yields
                // null.
                if (container == null)
                {
                    return null;
                }
                var prop = container.GetType().GetProperty(Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop == null)
                {
                    return null;
                }
                var method = prop.GetGetMethod();
                if (method == null)
                {
                    return null;
                }

                // Parameters become the getter's arguments, so they must match an indexer's
                // signature or be null for a plain property.
                value = method.Invoke(container, parameters);
            }

            return value;
        }

        /// <summary>
        /// The descriptor path ignores parameters. The reflection path appends the value after the
        /// index arguments, because an indexer's setter takes them in that order. Example:
        /// parameters ["Key"] and value v invoke the setter with ["Key", v].
        /// </summary>
        public void SetValue(object value, object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                // A nameless link is the container itself, which can't be replaced from here.
                throw new AccessViolationException("Changing static objects are not allowed.");
            }
            var container = Container;
            if (container is ICustomTypeDescriptor custom)
            {
                custom.GetProperties()[Name]?.SetValue(container, value);
            }
            else
            {
                if (parameters == null)
                {
                    parameters = _Parameters;
                }
                container?.GetType().GetProperty(Name, BindingFlags.Instance | BindingFlags.Public)?.GetSetMethod()
                        ?.Invoke(container, parameters?.Concat(new[] {value}).ToArray() ?? new[] {value});
            }
        }

        #endregion public interface

        #region helpers

        /// <summary>
        /// Examples: "Name" gives "Name" with no parameters, and "Items[0, 1]" gives "Items" with
        /// ["0","1"]. "[Key]" on a type descriptor gives name "Key" with no parameters. On other
        /// containers it gives the name of a fitting indexer property.
        /// </summary>
        private static string GetPropertyName(object container, string path, out object[] parameters)
        {
            var name = path ?? string.Empty;
            parameters = null;

            if (!string.IsNullOrWhiteSpace(name) && path != null)
            {
                var block = path.IndexOf('[', StringComparison.InvariantCulture);
                var endBlock = path.IndexOf(']', StringComparison.InvariantCulture);
                // Only the first '[' and the first ']' are used; any text after ']' is ignored.
                if (block >= 0 && endBlock >= 0 && block < endBlock)
                {
                    parameters = 
                               path.Substring(block + 1, (endBlock - block - 1))
                                   .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
                    name = path.Substring(0, block).Trim();
                    var parameterLength = parameters.Length;

                    if (string.IsNullOrWhiteSpace(name) && parameterLength > 0)
                    {
                        if (container is ICustomTypeDescriptor)
                        {
                            name = parameters[0] as string;
                            parameters = null;
                        }
                        else
                        {
                            var properties = container
                                            .GetType()
                                            .GetProperties()
                                            .Select(pi =>
                                                    {
                                                        var resultParams = pi.GetIndexParameters();
                                                        return new
                                                               {
                                                                   Info = pi,
                                                                   Max = resultParams.Length,
                                                                   Min = resultParams.Count(p => !p.HasDefaultValue && !p.IsOptional)
                                                               };
                                                    })
                                            .Where(i => parameterLength >= i.Min && parameterLength <= i.Max)
                                            .Select(i => i.Info)
                                            .ToList();
                            // A property carrying IndexerNameAttribute is preferred, then one
                            // named "Item". If neither exists the name becomes null, and the link
                            // then acts as the container itself.
                            name = (properties.FirstOrDefault(pi => pi.GetCustomAttributes(typeof(IndexerNameAttribute), true).Any()))?.Name ??
                                   (properties.FirstOrDefault(pi => pi.Name == @"Item"))?.Name;
                        }
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Gets the holded container.
        /// </summary>
        public object Container => _ContainerRef.TryGetTarget(out object res) ? res : null;

        #endregion helpers
    }
}
