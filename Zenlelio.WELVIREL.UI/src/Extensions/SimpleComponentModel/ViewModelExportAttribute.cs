using System;
using System.ComponentModel.Composition;

namespace Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel
{
    /// <summary>
    /// Exports a view model for a view model contract. The export is made under the contract name
    /// given by <see cref="GetViewModelContractName"/>, so view models are found by that name and
    /// not by a plain import of the contract.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ViewModelExportAttribute : ExportAttribute
    {
        public ViewModelExportAttribute(Type contractType)
            : base(GetViewModelContractName(contractType), typeof(object))
        {
            ViewModelContractType = contractType;
        }

        /// <summary>
        /// The view model contract the class is exported for.
        /// </summary>
        public Type ViewModelContractType { get; }

        /// <summary>
        /// Returns the contract name view models of the given contract are exported under.
        /// </summary>
        public static string GetViewModelContractName(Type contractType)
        {
            return "ViewModel:" + AttributedModelServices.GetContractName(contractType);
        }
    }
}
