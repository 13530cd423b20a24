namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Interface to services accessor.
/// </summary>
public interface IServicesAccessor
{
    /// <summary>
    /// Gets the exported value for the supplied contract type.
    /// </summary>
    public TContract GetExportedValue<TContract>() where TContract : class;

    /// <summary>
    /// Gets the exported value for the supplied viewmodel contract type.
    /// </summary>
    public TViewModelContract GetContractedViewModel<TViewModelContract>() where TViewModelContract : class;
}
