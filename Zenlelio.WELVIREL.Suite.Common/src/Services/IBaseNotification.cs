/*
 * Read-only notification contract: an id, a type, a localizable caption and instruction, and a
 * system flag, with change notification through INotifyPropertyChanged.
 */
using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

public interface IBaseNotification : INotifyPropertyChanged
{
    Guid Id { get; }
    NotificationType Type { get; }
    ISerializableLocalizationData Caption { get; }
    ISerializableLocalizationData Instruction { get; }
    bool IsSystem { get; }
}
