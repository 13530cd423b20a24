/*
 * Model contract whose data and comparer factory are set together through SetData. It raises
 * property-changed notifications and has calls that lock and unlock those property-changed
 * updates.
 */
using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Data;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IModel : INotifyPropertyChanged
{
    void SetData(IData data, IDataComparerFactory dataComparerFactory);

    void LockUpdatePropertyChanged();
    void UnlockUpdatePropertyChanged();

    IData Data { get; }
    IDataComparerFactory DataComparerFactory { get; }
}
