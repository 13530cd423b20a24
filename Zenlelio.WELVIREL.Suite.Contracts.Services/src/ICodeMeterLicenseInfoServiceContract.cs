/*
 * Exposes a refreshable view of licenses and dongles: RefreshAsync starts a refresh, IsRefreshing
 * and TimeOfLastRefresh report its state, DonglesChanged signals dongle changes, and property
 * changes are notified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterLicenseInfoServiceContract : INotifyPropertyChanged
    {
        event Action<DonglesChangedEventArgs> DonglesChanged;

        Task RefreshAsync();

        IReadOnlyList<ICodeMeterLicense> GetAvailableLicenses(bool checkQuantity = true);

        bool IsRefreshing { get; }

        DateTime? TimeOfLastRefresh { get; }

        IEnumerable<ICodeMeterLicense> Licenses { get; }

        bool IsCodeMeterAvailable { get; }
        IReadOnlyList<string> Dongles { get; }
    }
}
