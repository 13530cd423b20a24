/*
 * Describes a named document in one culture that can report its accessibility and open
 * asynchronously.
 */
using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public interface ISoftwareAppDocument : INotifyPropertyChanged
{
    String Name { get; }
    SuiteCulture Culture { get; }

    Task<Boolean> OpenAsync();

    Boolean GetIsAccessible();
}
