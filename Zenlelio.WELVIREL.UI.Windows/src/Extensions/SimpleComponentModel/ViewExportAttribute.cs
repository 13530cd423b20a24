using System;
using System.ComponentModel.Composition;
using System.Reflection;

namespace Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel
{
    /// <summary>
    /// Exports a view for a view (UI) contract, optionally for a region (a name or a position) and with a
    /// sort order among the views of one contract. The export is made under the contract name given by
    /// <see cref="GetViewContractName"/>; <see cref="Id"/>, <see cref="RegionId"/> and <see cref="SortOrder"/>
    /// are the export's metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ViewExportAttribute : ExportAttribute
    {
        public ViewExportAttribute(Type contract, object regionId = null, int sortOrder = 0)
            : base(GetViewContractName(contract), typeof(object))
        {
            Id = contract;
            RegionId = regionId;
            SortOrder = sortOrder;
        }

        /// <summary>
        /// The view contract the class is exported for.
        /// </summary>
        public object Id { get; }

        /// <summary>
        /// The region the view is shown in, or null.
        /// </summary>
        public object RegionId { get; }

        /// <summary>
        /// Position among the views exported for the same contract.
        /// </summary>
        public int SortOrder { get; }

        /// <summary>
        /// Returns the contract name views of the given contract are exported under.
        /// </summary>
        public static string GetViewContractName(Type contract)
        {
            return "View:" + AttributedModelServices.GetContractName(contract);
        }

        /// <summary>
        /// The view export attribute of the given view's class, or null.
        /// </summary>
        public static ViewExportAttribute Get(object view)
        {
            return view?.GetType().GetCustomAttribute<ViewExportAttribute>(false);
        }
    }
}
