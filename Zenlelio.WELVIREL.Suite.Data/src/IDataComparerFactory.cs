/*
 * Contract that creates an IDataComparer for a data type TData; because TData is a class, the data
 * argument defaults to null.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IDataComparerFactory
    {
        IDataComparer CreateDataComparer<TData>(TData data = default(TData)) where TData : class, IData;
    }
}
