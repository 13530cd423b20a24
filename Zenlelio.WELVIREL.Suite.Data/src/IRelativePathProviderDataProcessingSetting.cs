/*
 * Processing setting that carries an IRelativePathProvider.
 */
namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IRelativePathProviderDataProcessingSetting : IDataProcessingSetting
{
    IRelativePathProvider RelativePathProvider { get; }
}
