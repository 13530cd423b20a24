/*
 * Contract for a small component container. Values are exported under a contract type, either
 * plainly or as replaceable, and read back singly, as lists, lazily through ILazyBuilder, or by a
 * runtime Type. View model lookups mirror these calls, and their list forms take a ushort level
 * range.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ISimpleComponentModelServiceContract
    {
        #region Methods

        void ExportValue<TContract>(TContract value) where TContract : class;

        void ExportReplaceableValue<TContract>(TContract value) where TContract : class;

        TContract GetExportedValue<TContract>() where TContract : class;

        TResult GetExportedValue<TResult>(System.Type contractType) where TResult : class;

        ILazyBuilder<TContract> GetExportedValueLazyInitialize<TContract>() where TContract : class;

        IReadOnlyList<TContract> GetExportedValues<TContract>() where TContract : class;

        IReadOnlyList<TContract> TryGetExportedValues<TContract>() where TContract : class;

        TViewModelContract GetContractedViewModel<TViewModelContract>() where TViewModelContract : class;

        ILazyBuilder<TViewModelContract> GetContractedViewModelLazyInitialize<TViewModelContract>() where TViewModelContract : class;

        /// <summary>
        /// The level range defaults to the full ushort span, 0 to 65535, so leaving out both bounds
        /// passes the widest range the type allows.
        /// </summary>
        IReadOnlyList<TViewModelContract> GetContractedViewModels<TViewModelContract>(ushort startLevel = System.UInt16.MinValue, ushort endLevel = System.UInt16.MaxValue) where TViewModelContract : class;

        IReadOnlyList<TViewModelContract> GetContractedViewModelsWithException<TViewModelContract>(ushort startLevel = System.UInt16.MinValue, ushort endLevel = System.UInt16.MaxValue) where TViewModelContract : class;

        #endregion Methods
    }
}
