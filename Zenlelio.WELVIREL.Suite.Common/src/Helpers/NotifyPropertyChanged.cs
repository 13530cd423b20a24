using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Base class that raises <see cref="INotifyPropertyChanged.PropertyChanged"/> for its
    /// properties; flags shared between threads are kept in a long (0 or 1) and read and written
    /// through Interlocked.
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        /// <returns>true when the value changed.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected static long GetLongPropertyInterlocked(ref long storage)
        {
            return Interlocked.Read(ref storage);
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when the stored value changed.
        /// </summary>
        /// <returns>true when the value changed.</returns>
        protected bool SetLongPropertyInterlocked(ref long storage, long value, [CallerMemberName] string propertyName = null)
        {
            if (Interlocked.Exchange(ref storage, value) != value)
            {
                OnPropertyChanged(propertyName);
                return true;
            }

            return false;
        }

        protected static bool GetPropertyInterlocked(ref long storage)
        {
            return Interlocked.Read(ref storage) != 0;
        }

        /// <summary>
        /// Stores the flag as 0 or 1 and raises PropertyChanged only when the stored value changed.
        /// </summary>
        /// <returns>true when the value changed.</returns>
        protected bool SetPropertyInterlocked(ref long storage, bool value, [CallerMemberName] string propertyName = null)
        {
            long valueLong = value ? 1 : 0;
            if (Interlocked.Exchange(ref storage, valueLong) != valueLong)
            {
                OnPropertyChanged(propertyName);
                return true;
            }

            return false;
        }

        protected static T GetObjectPropertyInterlocked<T>(ref T storage) where T : class
        {
            return Volatile.Read(ref storage);
        }

        /// <summary>
        /// Swaps the reference atomically and raises PropertyChanged only when another instance was
        /// stored before.
        /// </summary>
        /// <returns>true when the value changed.</returns>
        protected bool SetObjectPropertyInterlocked<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) where T : class
        {
            if (!ReferenceEquals(Interlocked.Exchange(ref storage, value), value))
            {
                OnPropertyChanged(propertyName);
                return true;
            }

            return false;
        }
    }
}
