using System.Collections.Specialized;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Represents a read-only collection of items that can be used to display data to the user
    /// </summary>
    /// <typeparam name="T">The type of the underlying items</typeparam>
    public interface IReadOnlyObservableCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns a new array of type T[] containing the items 
        /// </summary>
        T[] ToArray();
    }
}
