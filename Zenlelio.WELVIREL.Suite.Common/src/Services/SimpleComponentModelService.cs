using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Microsoft.Extensions.Logging;


namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// This class evaluates the services.
    /// </summary>
    /// <exception cref="System.InvalidOperationException">Thrown when the service value does not exists.</exception>
    [ExcludeFromCodeCoverage]
    [Export(typeof(ISimpleComponentModelServiceContract))]
    [Export(typeof(ISimpleComponentModelServiceExContract))]
    [Export(typeof(ISimpleComponentModelServiceViewInternalContract))]
    internal sealed class SimpleComponentModelService : ISimpleComponentModelServiceExContract, ISimpleComponentModelServiceViewInternalContract
    {
        /// <summary>
        /// Every public call takes the lock through WaitForSemaphore and drops it through
        /// ReleaseSemaphore, so all access to the shared export provider is serialised across
        /// threads.
        /// </summary>
        private readonly ILogger<SimpleComponentModelService> _Logger;
        /// <summary>
        /// One slot only: this is a mutex, and re-entry by the owning thread is tracked in the two
        /// fields below, not by the semaphore itself.
        /// </summary>
        private readonly SemaphoreSlim _Semaphore = new(1, 1);
        /// <summary>
        /// Zero means no owner; managed thread ids are never zero, so it cannot match a caller.
        /// </summary>
        private int _LockOwnerThreadId;
        /// <summary>
        /// Number of nested acquisitions by the owning thread; the semaphore is released only when
        /// this drops back to zero.
        /// </summary>
        private int _ReentrantCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleComponentModelService"/> class.
        /// </summary>
        [ImportingConstructor]
        public SimpleComponentModelService()
        {
            // The logger factory must already be exported when this service is built; otherwise
            // construction fails at once.
            _Logger = new Logger<SimpleComponentModelService>(SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ILoggerFactory>() ?? throw new InvalidOperationException($"{typeof(ILoggerFactory)} is not available at this point"));

            _Logger.LogTrace("Service is started");
        }

        /// <summary>
        /// Exports a value directly as a contract.
        /// </summary>
        /// <typeparam name="TContract">The type of the contract.</typeparam>
        /// <param name="value">The value.</param>
        /// <seealso cref="ISimpleComponentModelServiceContract"/>
        /// <seealso cref="ISimpleComponentModelServiceExContract"/>
        /// <seealso cref="ISimpleComponentModelServiceViewInternalContract"/>
        public void ExportValue<TContract>(TContract value) where TContract : class
        {
            _Logger.LogTrace("Export {contractType}: {value}", typeof(TContract), value);

            // The wait sits inside the try, so the finally always runs ReleaseSemaphore, even when
            // the wait itself throws.
            try
            {
                WaitForSemaphore();

                SimpleComponentModelHelper.Instance.ExportValue(value);
            }
            finally
            {
                ReleaseSemaphore();
            }
        }

        /// <summary>
        /// Exports a value directly as a replaceable contract.
        /// </summary>
        /// <typeparam name="TContract">The type of the contract.</typeparam>
        /// <param name="value">The value.</param>
        /// <seealso cref="ISimpleComponentModelServiceContract"/>
        /// <seealso cref="ISimpleComponentModelServiceExContract"/>
        /// <seealso cref="ISimpleComponentModelServiceViewInternalContract"/>
        public void ExportReplaceableValue<TContract>(TContract value) where TContract : class
        {
            _Logger.LogTrace("Export replaceable {contractType}: {value}", typeof(TContract), value);

            try
            {
                WaitForSemaphore();

                SimpleComponentModelHelper.Instance.ExportReplaceableValue(value);
            }
            finally
            {
                ReleaseSemaphore();
            }
        }

        /// <summary>
        /// Gets a value directly exported as a contract.
        /// </summary>
        /// <typeparam name="TContract">The type of the contract.</typeparam>
        /// <returns>The found value exported as a contract or default.</returns>
        /// <seealso cref="ISimpleComponentModelServiceContract"/>
        /// <seealso cref="ISimpleComponentModelServiceExContract"/>
        /// <seealso cref="ISimpleComponentModelServiceViewInternalContract"/>
        public TContract? GetExportedValue<TContract>() where TContract : class
        {
            // The lookup holds the lock, but the logging stays outside it so that slow sinks do
            // not extend the critical section.
            _Logger.LogTrace("Try get {contractType} exported value", typeof(TContract));

            TContract? result;
            try
            {
                WaitForSemaphore();

                result = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<TContract>();
            }
            finally
            {
                ReleaseSemaphore();
            }
            _Logger.LogTrace("Return {contractType} exported value: {value}", typeof(TContract), result);

            return result;
        }

        /// <summary>
        /// Gets a value directly exported as a contract.
        /// </summary>
        /// <typeparam name="TResult">The type of result.</typeparam>
        /// <param name="contractType">The type of the contract.</param>
        /// <returns>The found value exported as a contract.</returns>
        /// <exception cref="ArgumentException">Thrown when <paramref name="contractType"/> is not assignable from the <typeparamref name="TResult"/>. - contractType</exception>
        /// <exception cref="NullReferenceException">Thrown when instance of requested contract does not exist or it is null.</exception>
        /// <seealso cref="ISimpleComponentModelServiceContract"/>
        /// <seealso cref="ISimpleComponentModelServiceExContract"/>
        /// <seealso cref="ISimpleComponentModelServiceViewInternalContract"/>
        public TResult GetExportedValue<TResult>(Type contractType) where TResult : class
        {
            _Logger.LogTrace("Try get {contractType} exported value", contractType);

            // Runs after the trace call, so a null type is logged as null before the exception.
            ArgumentNullException.ThrowIfNull(contractType);
            // The contract type must be TResult or derive from it, so that any matching export can
            // be returned as TResult.
            if (!typeof(TResult).IsAssignableFrom(contractType))
            {
                throw new ArgumentException($"nameof(contractType) must be assignable from the {nameof(TResult)}", nameof(contractType));
            }

            using var atomicComposition = new System.ComponentModel.Composition.Hosting.AtomicComposition();
            // Matches on the contract name only, with zero or more allowed, so a missing export
            // yields an empty set rather than a cardinality failure.
            System.ComponentModel.Composition.Primitives.ImportDefinition importDefinition =
                new(definition => definition.ContractName == contractType.FullName, null, System.ComponentModel.Composition.Primitives.ImportCardinality.ZeroOrMore, true, true);
            IEnumerable<System.ComponentModel.Composition.Primitives.Export>? exports;
            bool result;
            try
            {
                WaitForSemaphore();

                result = SimpleComponentModelHelper.Instance.ExportProvider.TryGetExports(importDefinition, atomicComposition, out exports);
            }
            finally
            {
                ReleaseSemaphore();
            }
            if (result)
            {
                // Only the first matching export is used; further matches are ignored.
                TResult? resultData = exports?.FirstOrDefault()?.Value as TResult;
                // The value must also be an instance of contractType itself, not just of TResult.
                if (resultData != null && contractType.IsInstanceOfType(resultData))
                {
                    _Logger.LogTrace("Return {contractType} exported value: {value}", contractType, resultData);

                    return resultData;
                }
            }
            // One exception covers a failed lookup, an empty result and a type mismatch alike.
            throw new NullReferenceException($"Can not get an instance of requested contract: {contractType}");
        }

        /// <summary>
        /// Gets a value directly exported as a contract.
        /// </summary>
        /// <typeparam name="TContract">The type of the result.</typeparam>
        /// <returns>The found value exported as a contract.</returns>
        /// <exception cref="NullReferenceException">Thrown when instance of requested contract does not exist or it is null.</exception>
        /// <seealso cref="ISimpleComponentModelServiceContract"/>
        /// <seealso cref="ISimpleComponentModelServiceExContract"/>
        /// <seealso cref="ISimpleComponentModelServiceViewInternalContract"/>
        public ILazyBuilder<TContract> GetExportedValueLazyInitialize<TContract>() where TContract : class
        {
            _Logger.LogTrace("Try get {contractType} exported value", typeof(TContract));

            // GetExportedValue takes and releases the lock on its own, so this method does not
            // lock.
            var initValue = GetExportedValue<TContract>();
            if (initValue == null)
            {
                throw new NullReferenceException($"Can not get an instance of requested contract: {typeof(TContract)}");
            }

            var result = LazyBuilder.Create(initValue);
            _Logger.LogTrace("Return {lazyBuilderContractType} exported value: {lazyBuilderValue}", typeof(ILazyBuilder<TContract>), result);

            return result;
        }

        /// <summary>
        /// Gets a values directly exported as a contract.
        /// </summary>
        /// <typeparam name="TContract">The type of the result.</typeparam>
        /// <returns>A values exported as a contract.</returns>
        /// <exception cref="NullReferenceException">Thrown when instance of requested contract does not exist or it is null.</exception>
        /// <seealso cref="ISimpleComponentModelServiceContract"/>
        /// <seealso cref="ISimpleComponentModelServiceExContract"/>
        /// <seealso cref="ISimpleComponentModelServiceViewInternalContract"/>
        public IReadOnlyList<TContract> GetExportedValues<TContract>() where TContract : class
        {
            _Logger.LogTrace("Try get {contractType} exported values", typeof(TContract));

            IReadOnlyList<TContract> result;
            try
            {
                WaitForSemaphore();

                var values = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValues<TContract>();

                // Reuses the provider's collection when it is already a read-only list and copies
                // it otherwise.
                result = values as IReadOnlyList<TContract> ?? [.. values];
            }
            finally
            {
                ReleaseSemaphore();
            }
            _Logger.LogTrace("Return {contractType} exported values: {values}", typeof(TContract), result);

            return result;
        }

        /// <summary>
        /// Tries to get a value directly exported as a contract.
        /// </summary>
        /// <typeparam name="TContract">The type of the result.</typeparam>
        /// <returns>A value(s) exported as a contract or an empty list.</returns>
        public IReadOnlyList<TContract> TryGetExportedValues<TContract>() where TContract : class
        {
            _Logger.LogTrace("Try get {contract} exported value", typeof(TContract).FullName);

            IReadOnlyList<TContract> result;
            try
            {
                WaitForSemaphore();

                // The composition is created and disposed while the lock is held, so its whole
                // lifetime stays serialised.
                using var atomicComposition = new System.ComponentModel.Composition.Hosting.AtomicComposition();
                var importDefinition =
                    new System.ComponentModel.Composition.Primitives.ImportDefinition(definition => definition.ContractName == typeof(TContract).FullName, null, System.ComponentModel.Composition.Primitives.ImportCardinality.ZeroOrMore, true, true);
                // An export whose value is not a TContract becomes a null entry in the array, so
                // the count can include nulls.
                result = SimpleComponentModelHelper.Instance.ExportProvider.TryGetExports(importDefinition, atomicComposition, out var exports)
                    ? exports?.Select(export => export.Value as TContract).ToArray() ?? []
                    : [];
            }
            catch (System.ComponentModel.Composition.CompositionException)
            {
                // Every failure yields an empty list; the finally still releases the lock before
                // returning.
                return [];
            }
            catch (Exception)
            {
                return [];
            }
            finally
            {
                ReleaseSemaphore();
            }
            _Logger.LogTrace("Return {contract} exported values, count : {count}", typeof(TContract).FullName, result.Count);

            return result;
        }

        /// <summary>
        /// Gets a view bounded to view model contract.
        /// </summary>
        /// <typeparam name="TViewModelContract">The type of the view model contract.</typeparam>
        /// <returns>A view bounded to view model contract or null.</returns>
        public TViewModelContract? GetContractedViewModel<TViewModelContract>() where TViewModelContract : class
        {
            var contractType = typeof(TViewModelContract);
            _Logger.LogTrace("Try get {contractType} exported value", contractType);

            // Only interface contracts for which GetFromType returns null are resolved; any other
            // type returns null without taking the lock.
            var isExportable = contractType.IsInterface && ExcludeFromUIContractsAttribute.GetFromType(contractType) == null;
            TViewModelContract? result = null;
            if (isExportable)
            {
                try
                {
                    WaitForSemaphore();

                    result = SimpleComponentModelHelper.Instance.GetContractedViewModel<TViewModelContract>();
                }
                finally
                {
                    ReleaseSemaphore();
                }
            }
            _Logger.LogTrace("Return {contractType} exported value: {viewModel}", contractType, result);

            return result;
        }

        /// <summary>
        /// Gets a lazy view bounded to view model contract for delayed initialization.
        /// </summary>
        /// <typeparam name="TViewModelContract">The type of the view model contract.</typeparam>
        /// <returns>A lazy view bounded to view model contract for delayed initialization or null.</returns>
        /// <exception cref="NullReferenceException">Thrown when instance of requested contract does not exist or it is null.</exception>
        public ILazyBuilder<TViewModelContract> GetContractedViewModelLazyInitialize<TViewModelContract>() where TViewModelContract : class
        {
            var initValue = GetContractedViewModel<TViewModelContract>();
            if (initValue == null)
            {
                throw new NullReferenceException($"Can not get an instance of requested contract: {typeof(TViewModelContract)}");
            }

            var result = LazyBuilder.Create(initValue);
            _Logger.LogTrace("Return {lazyBuilderContractType} of exported value: {lazyBuilderViewModel}", typeof(ILazyBuilder<TViewModelContract>), result);

            return result;
        }

        /// <summary>
        /// Gets an ordered (descending by level) list of view model contracts.
        /// </summary>
        /// <typeparam name="TViewModelContract">The type of the view model contract.</typeparam>
        /// <param name="startLevel">The start level of search.</param>
        /// <param name="endLevel">The end level of search.</param>
        /// <returns>An ordered (descending by level) list of view model contracts o empty collection.</returns>
        public IReadOnlyList<TViewModelContract> GetContractedViewModels<TViewModelContract>(ushort startLevel = ushort.MinValue, ushort endLevel = ushort.MaxValue) where TViewModelContract : class
        {
            _Logger.LogTrace("Try get {contractType} [{startLevel}, {endLevel}] exported values", typeof(TViewModelContract), startLevel, endLevel);

            IReadOnlyList<TViewModelContract> result;
            try
            {
                WaitForSemaphore();

                var viewModels = SimpleComponentModelHelper.Instance.GetContractedViewModels<TViewModelContract>(startLevel, endLevel, type => type.IsInterface && ExcludeFromUIContractsAttribute.GetFromType(type) == null);
                // A null result from the helper turns into an empty array.
                result = viewModels as IReadOnlyList<TViewModelContract> ?? viewModels?.ToArray() ?? [];
            }
            finally
            {
                ReleaseSemaphore();
            }
            _Logger.LogTrace("Return {contractType} [{startLevel}, {endLevel}] exported values: {values}", typeof(TViewModelContract), startLevel, endLevel, result);

            return result;
        }

        /// <summary>
        /// Gets an ordered (descending by level) list of view model contracts.
        /// </summary>
        /// <typeparam name="TViewModelContract">The type of the view model contract.</typeparam>
        /// <param name="startLevel">The start level of search.</param>
        /// <param name="endLevel">The end level of search.</param>
        /// <returns>An ordered (descending by level) list of view model contracts o empty collection.</returns>
        public IReadOnlyList<TViewModelContract> GetContractedViewModelsWithException<TViewModelContract>(ushort startLevel = ushort.MinValue, ushort endLevel = ushort.MaxValue) where TViewModelContract : class
        {
            _Logger.LogTrace("Try get {contractType} [{startLevel}, {endLevel}] exported values data", typeof(TViewModelContract), startLevel, endLevel);

            IReadOnlyList<ITrio<Type, Exception?, IReadOnlyList<TViewModelContract>?>> values;
            try
            {
                WaitForSemaphore();

                values = SimpleComponentModelHelper.Instance.GetAllContractedViewModelsData<TViewModelContract>(startLevel, endLevel, type => type.IsInterface && ExcludeFromUIContractsAttribute.GetFromType(type) == null);
            }
            finally
            {
                ReleaseSemaphore();
            }
            // The first entry with no instances fails the whole call, so callers receive either
            // every view model or an exception.
            if (values.FirstOrDefault(trio => trio.Third == null || trio.Third.Count == 0) is { } trioWithError)
            {
                // The stored exception is rethrown when one exists; otherwise a composition error
                // naming the exported type is raised.
                throw trioWithError.Second ?? new System.ComponentModel.Composition.CompositionException($"Can not instantiate with {trioWithError.First} exported class.");
            }
            _Logger.LogTrace("Return {contractType} [{startLevel}, {endLevel}] exported values data: {values}", typeof(TViewModelContract), startLevel, endLevel, values);

            // Flattens the instances of every entry in order into a single array.
            return [.. from trio in values where trio.Third != null from value in trio.Third select value];
        }

        /// <summary>
        /// Gets a view bounded to view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="regionIds">The region identifiers.</param>
        /// <returns>A retrieved view.</returns>
        public FrameworkElement GetView(object viewModel, params object[] regionIds)
        {
            // viewModel must not be null, since GetType is called on it before the lock is taken.
            _Logger.LogTrace("Try get view of {viewModelType}", viewModel.GetType());

            FrameworkElement result;
            try
            {
                WaitForSemaphore();

                result = SimpleComponentModelHelper.Instance.GetView(viewModel, regionIds);
            }
            finally
            {
                ReleaseSemaphore();
            }
            _Logger.LogTrace("Return view of {viewModelType}: {viewType}", viewModel.GetType(), result.GetType());

            return result;
        }

        /// <summary>
        /// Releases the lock without using awaiter. 
        /// Tracks [ownerThread=None] with multiple lock/release calls.
        /// </summary>
        public void ReleaseSemaphore()
        {
            // A release with no acquisition is ignored, so the finally blocks are harmless if the
            // wait threw.
            if (_ReentrantCount == 0)
            {
                return;
            }

            // The counter is not checked against the calling thread, so only the owner may call
            // this.
            _ReentrantCount--;
            if (_ReentrantCount == 0)
            {
                // The owner is cleared before the release, so the next waiter never sees a stale
                // owner id.
                _LockOwnerThreadId = 0;
                _Semaphore.Release();
            }
        }

        /// <summary>
        /// Count lock requests and wait for the lock without using awaiter.
        /// Tracks [ownerThread, thread id] with multiple lock/release calls.
        /// </summary>
        public void WaitForSemaphore()
        {
            // Thread identity is what makes re-entry work, so this lock must not be held across an
            // await that may resume on another thread.
            var currentThreadId = Environment.CurrentManagedThreadId;

            // the lock is already held by the current thread, no need to wait
            if (_LockOwnerThreadId == currentThreadId)
            {
                _ReentrantCount++;
                return; // without waiting
            }

            // Blocks the calling thread indefinitely; with no timeout or token, a lock that is
            // never released stalls every later caller.
            _Semaphore.Wait();
            _LockOwnerThreadId = currentThreadId;
            _ReentrantCount = 1;
        }
    }
}
