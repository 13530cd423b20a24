using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel
{
    /// <summary>
    /// Holds the application's one composition container. The container is made on the first use
    /// of <see cref="Instance"/> by <see cref="CompositionContainerInitialiser"/>; Dispose drops it,
    /// so the next use makes a new one.
    /// </summary>
    public sealed class SimpleComponentModelHelper : IDisposable
    {
        #region Properties and Fields

        private static readonly object _Lock = new object();
        private static SimpleComponentModelHelper _Instance;

        private readonly CompositionContainer _Container;
        private readonly Dictionary<string, ComposablePart> _ReplaceableParts = new Dictionary<string, ComposablePart>();

        /// <summary>
        /// Makes the container; set it before the first use of <see cref="Instance"/>.
        /// </summary>
        public static Func<CompositionContainer> CompositionContainerInitialiser { get; set; }

        public static SimpleComponentModelHelper Instance
        {
            get
            {
                lock (_Lock)
                {
                    if (_Instance == null)
                    {
                        var initialiser = CompositionContainerInitialiser ?? throw new InvalidOperationException($"{nameof(CompositionContainerInitialiser)} is not set.");
                        _Instance = new SimpleComponentModelHelper(initialiser());
                    }

                    return _Instance;
                }
            }
        }

        public ExportProvider ExportProvider => _Container;

        #endregion

        #region Construction and Destruction

        private SimpleComponentModelHelper(CompositionContainer container)
        {
            _Container = container;
        }

        public void Dispose()
        {
            lock (_Lock)
            {
                if (ReferenceEquals(_Instance, this))
                    _Instance = null;
            }

            _Container.Dispose();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Exports the value as its contract; an earlier value stays exported too.
        /// </summary>
        public void ExportValue<TContract>(TContract value) where TContract : class
        {
            _Container.ComposeExportedValue(value);
        }

        /// <summary>
        /// Exports the value as its contract in place of the value an earlier call exported.
        /// </summary>
        public void ExportReplaceableValue<TContract>(TContract value) where TContract : class
        {
            var contractName = AttributedModelServices.GetContractName(typeof(TContract));
            var batch = new CompositionBatch();

            lock (_ReplaceableParts)
            {
                if (_ReplaceableParts.TryGetValue(contractName, out var oldPart))
                    batch.RemovePart(oldPart);

                _ReplaceableParts[contractName] = batch.AddExportedValue(value);
                _Container.Compose(batch);
            }
        }

        /// <summary>
        /// Returns the view model exported for the contract, or null when there is none.
        /// </summary>
        public object GetViewModel(Type contract)
        {
            return _Container.GetExportedValueOrDefault<object>(ViewModelExportAttribute.GetViewModelContractName(contract));
        }

        public TViewModelContract GetContractedViewModel<TViewModelContract>() where TViewModelContract : class
        {
            return GetViewModel(typeof(TViewModelContract)) as TViewModelContract;
        }

        /// <summary>
        /// Returns the view models of every contract that derives from TViewModelContract (level 1
        /// is its direct sub contracts, 2 theirs, ...; the contract itself is not one of them)
        /// between the two levels and that passes the filter, deepest level first.
        /// </summary>
        public IReadOnlyList<TViewModelContract> GetContractedViewModels<TViewModelContract>(ushort startLevel, ushort endLevel, Func<Type, bool> contractFilter) where TViewModelContract : class
        {
            return GetContracts<TViewModelContract>(startLevel, endLevel, contractFilter)
                   .SelectMany(contract => GetViewModels<TViewModelContract>(contract))
                   .ToList();
        }

        /// <summary>
        /// Same as <see cref="GetContractedViewModels{TViewModelContract}"/>, but one entry per
        /// contract, holding the contract, the exception its view models threw (or null) and the
        /// view models (or null when they could not be made).
        /// </summary>
        public IReadOnlyList<ITrio<Type, Exception, IReadOnlyList<TViewModelContract>>> GetAllContractedViewModelsData<TViewModelContract>(ushort startLevel, ushort endLevel, Func<Type, bool> contractFilter) where TViewModelContract : class
        {
            var result = new List<ITrio<Type, Exception, IReadOnlyList<TViewModelContract>>>();
            foreach (var contract in GetContracts<TViewModelContract>(startLevel, endLevel, contractFilter))
            {
                try
                {
                    result.Add(Trio.CreateReadOnly<Type, Exception, IReadOnlyList<TViewModelContract>>(contract, null, GetViewModels<TViewModelContract>(contract)));
                }
                catch (Exception exception)
                {
                    result.Add(Trio.CreateReadOnly<Type, Exception, IReadOnlyList<TViewModelContract>>(contract, exception, null));
                }
            }

            return result;
        }

        private IReadOnlyList<TViewModelContract> GetViewModels<TViewModelContract>(Type contract) where TViewModelContract : class
        {
            return _Container.GetExportedValues<object>(ViewModelExportAttribute.GetViewModelContractName(contract))
                             .OfType<TViewModelContract>()
                             .ToList();
        }

        private IEnumerable<Type> GetContracts<TViewModelContract>(ushort startLevel, ushort endLevel, Func<Type, bool> contractFilter)
        {
            var baseContract = typeof(TViewModelContract);

            return (_Container.Catalog?.Parts ?? Enumerable.Empty<ComposablePartDefinition>())
                   .Select(part => ReflectionModelServices.GetPartType(part).Value)
                   .Where(partType => partType != null)
                   .SelectMany(partType => partType.GetCustomAttributes(typeof(ViewModelExportAttribute), false).Cast<ViewModelExportAttribute>())
                   .Select(attribute => attribute.ViewModelContractType)
                   .Where(contract => contract != baseContract && baseContract.IsAssignableFrom(contract) && (contractFilter == null || contractFilter(contract)))
                   .Distinct()
                   .Select(contract => new { Contract = contract, Level = contract.GetInterfaces().Count(baseContract.IsAssignableFrom) })
                   .Where(item => item.Level >= startLevel && item.Level <= endLevel)
                   .OrderByDescending(item => item.Level)
                   .Select(item => item.Contract);
        }

        #endregion
    }
}
