/*
 * Processing setting that carries an IFileStreamProvider for stages to use.
 */
namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IFileStreamProviderDataProcessingSetting : IDataProcessingSetting
{
    IFileStreamProvider FileStreamProvider { get; }
}
