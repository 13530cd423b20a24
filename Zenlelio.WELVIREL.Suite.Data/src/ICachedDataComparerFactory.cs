/*
 * Adds to IDataComparerFactory a ResetCache call that takes one IData class instance.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface ICachedDataComparerFactory : IDataComparerFactory
    {
        void ResetCache<TData>(TData data) where TData : class, IData;
    }
}
