/*
 * A notification with property-change notification and a flag saying whether it is removed
 * automatically.
 */
using System.ComponentModel;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface INotification : IBaseNotification, INotifyPropertyChanged
    {
        bool RemoveAutomatically
        {
            get;
        }
    }
}
