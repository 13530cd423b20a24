using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Defines an observable collection that can be used in an multithreaded environment. All methods are blocking, but will use only single lock at
    /// the same time. So it is safe to iterate (or read access) the collection while another thread modifies it.
    /// <br></br>Use <see cref="LockUpdate()"/> and <see cref="UnlockUpdate"/> to stop all the updates of the collection and do some changes
    /// </summary>
    /// <typeparam name="T">Type of collection member.</typeparam>
    public interface IThreadSafeObservableCollection<T> : 
        Zenlelio.WELVIREL.UI.IObservableCollection<T>, 
        IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Additional methods which are miss in IList<T> and in ICollection<T> interface

        /// <summary>
        /// Gets an item at the specified position in the collection
        /// </summary>
        /// <param name="index">location the specified index.</param>
        /// <returns></returns>
        T GetItem(int index);

        /// <summary>
        /// Gets an item at the specified position in the collection
        /// </summary>
        /// <param name="index">location the specified index.</param>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task<T> GetItemAsync(int index, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Sets an item at the specified position in the collection
        /// </summary>
        /// <param name="index">location the specified index.</param>
        /// <param name="value"></param>
        /// <returns></returns>
        void SetItem(int index, T value);

        /// <summary>
        /// Sets an item at the specified position in the collection
        /// </summary>
        /// <param name="index">location the specified index.</param>
        /// <param name="value"></param>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task SetItemAsync(int index, T value, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Searches for the specified item and returns the index of the first occurrence.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task<int> IndexOfAsync(T item, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Determines whether item is in the list.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task<bool> ContainsAsync(T item, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Returns a new array of type T[] containing the items 
        /// </summary>
        T[] ToArray();
        
        /// <summary>
        /// Returns a new array of type T[] containing the items 
        /// </summary>
        /// <param name="ct">token to cancel the operation</param>
        Task<T[]> ToArrayAsync(CancellationToken ct = default(CancellationToken));
        
        /// <summary>
        /// Creates a new <see cref="List{T}"/> object that contains references to the current items
        /// </summary>
        List<T> ToList();
        
        /// <summary>
        /// Creates a new <see cref="List{T}"/> object that contains references to the current items
        /// </summary>
        /// <param name="ct">token to cancel the operation</param>
        Task<List<T>> ToListAsync(CancellationToken ct = default(CancellationToken));

        /// <inheritdoc cref="List{T}.CopyTo(Array, int)" />
        Task CopyToAsync(T[] array, int index, CancellationToken ct = default(CancellationToken));

        /// <inheritdoc cref="IList{T}.Add" />
        Task AddAsync(T item, CancellationToken ct = default(CancellationToken));

        /// <inheritdoc cref="IList{T}.Insert(int, T)" />
        Task InsertAsync(int index, T item, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="IList{T}"/>
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="IList{T}"/></param>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task<bool> RemoveAsync(T item, CancellationToken ct = default(CancellationToken));

        /// <inheritdoc cref="IList{T}.RemoveAt(int)" />
        Task RemoveAtAsync(int index, CancellationToken ct = default(CancellationToken));

        /// <inheritdoc cref="IList{T}.Clear" />
        Task ClearAsync(CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Adds the elements of the specified collection to the end of the http://msdn.microsoft.com/en-us/library/y556fe0z.aspx.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        void AddRange(IEnumerable<T> items);

        /// <summary>
        /// Adds the elements of the specified collection to the end of the http://msdn.microsoft.com/en-us/library/y556fe0z.aspx.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        Task AddRangeAsync(IEnumerable<T> items, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Inserts the elements of a collection into the http://msdn.microsoft.com/en-us/library/y556fe0z.aspx at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        void InsertRange(int index, IEnumerable<T> items);

        /// <summary>
        /// Inserts the elements of a collection into the http://msdn.microsoft.com/en-us/library/y556fe0z.aspx at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="items"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        Task InsertRangeAsync(int index, IEnumerable<T> items, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Removes a range of elements from the <see cref="ThreadSafeObservableCollection{T}"/>
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        void RemoveRange(int index, int count);

        /// <summary>
        /// Removes a range of elements from the <see cref="ThreadSafeObservableCollection{T}"/>
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        Task RemoveRangeAsync(int index, int count, CancellationToken ct = default(CancellationToken));
        #endregion

        #region Locking methods

        /// <summary>
        /// Locks the collection till the <see cref="UnlockUpdate"/> is called. No <see cref="NotifyCollectionChangedEventArgs"/>
        /// will be produced by collection, till the <see cref="UnlockUpdate"/> is called. But <see cref="INotifyPropertyChanged.PropertyChanged"/> event
        /// still may be invoked for some properties inherited from base class <see cref="ObservableCollection{T}"/>
        /// </summary>
        void LockUpdate();

        /// <summary>
        /// Locks the collection till the <see cref="UnlockUpdate"/> is called. No <see cref="NotifyCollectionChangedEventArgs"/>
        /// will be produced by collection, till the <see cref="UnlockUpdate"/> is called. But <see cref="INotifyPropertyChanged.PropertyChanged"/> event
        /// still may be invoked for some properties inherited from base class <see cref="ObservableCollection{T}"/>
        /// </summary>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task LockUpdateAsync(CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Unlocks the collection after <see cref="LockUpdate"/> is called, so all updates will be produced again.
        /// </summary>
        void UnlockUpdate();

        /// <summary>
        /// Unlocks the collection after <see cref="LockUpdate"/> is called, so all updates will be produced again.
        /// </summary>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task UnlockUpdateAsync(CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Forces the collection to refresh views <see cref="NotifyCollectionChangedAction.Reset"/>
        /// </summary>
        void ForceUpdate();

        /// <summary>
        /// Forces the collection to refresh views <see cref="NotifyCollectionChangedAction.Reset"/>
        /// </summary>
        /// <param name="ct">token to cancel the operation</param>
        /// <returns></returns>
        Task ForceUpdateAsync(CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// <see langword="true"/> if the update is locked. Otherwise <see langword="false"/>
        /// </summary>
        bool IsUpdateLocked { get; }

        #endregion
    }
}
