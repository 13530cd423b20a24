/*
 * Contract that writes one TData object to a full file path and returns localized data; because
 * TData is contravariant, a serializer for a base type also serves derived types.
 */
using System;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer
{
    internal interface IDataSerializer<in TData>
        where TData : class, IData
    {
        Task<ILocalizationData> SerializeAsync(TData data, String fullFilePath);
    }
}
