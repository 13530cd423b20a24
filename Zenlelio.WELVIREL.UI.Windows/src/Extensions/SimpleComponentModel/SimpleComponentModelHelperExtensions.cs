using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Windows;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel
{
    /// <summary>
    /// View lookup over the composition container of <see cref="SimpleComponentModelHelper"/>.
    /// </summary>
    public static class SimpleComponentModelHelperExtensions
    {
        /// <summary>
        /// Makes the view exported with <see cref="ViewExportAttribute"/> for the view model's contract and
        /// sets the view model as its data context. The contracts are the ones the view model's class is
        /// exported for with <see cref="ViewModelExportAttribute"/>, then its interfaces. Without region ids
        /// the view exported with no region is taken; otherwise the first region id that has a view wins.
        /// Among views of one contract and region the lowest sort order wins. Each call makes a new view
        /// (non-shared lookup), since a view can stand in one host only.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when no view is exported for the view model.</exception>
        public static FrameworkElement GetView(this SimpleComponentModelHelper helper, object viewModel, params object[] regionIds)
        {
            var viewModelType = viewModel.GetType();
            var contracts = viewModelType.GetCustomAttributes<ViewModelExportAttribute>(false)
                                         .Select(attribute => attribute.ViewModelContractType)
                                         .Concat(viewModelType.GetInterfaces())
                                         .Distinct();
            var regions = regionIds == null || regionIds.Length == 0 ? new object[] { null } : regionIds;

            var contractExports = contracts.Select(contract => helper.ExportProvider.GetExports(new ContractBasedImportDefinition(ViewExportAttribute.GetViewContractName(contract), null, null, ImportCardinality.ZeroOrMore, false, false, CreationPolicy.NonShared)).ToList()).ToList();
            foreach (var region in regions)
            {
                foreach (var exports in contractExports)
                {
                    var export = exports.Where(item => Equals(GetMetadata(item.Metadata, nameof(ViewExportAttribute.RegionId)), region))
                                        .OrderBy(item => GetMetadata(item.Metadata, nameof(ViewExportAttribute.SortOrder)) as int? ?? 0)
                                        .FirstOrDefault();
                    if (export?.Value is FrameworkElement view)
                    {
                        view.DataContext = viewModel;
                        return view;
                    }
                }
            }

            throw new InvalidOperationException($"No view is exported for {viewModelType}.");
        }

        private static object GetMetadata(IDictionary<string, object> metadata, string name)
        {
            return metadata.TryGetValue(name, out var value) ? value : null;
        }
    }
}
