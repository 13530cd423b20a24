/*
 * Shared state of a license job: its Id, a settable Progress and a thread-safe observable log,
 * with property-change notification.
 */
using System;
using System.ComponentModel;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ILicenseJobContext : INotifyPropertyChanged
    {
        Guid Id { get; }
        double Progress { get; set; }
        IThreadSafeObservableCollection<LicenseJobContextLogEntry> Log { get; }
    }
}
