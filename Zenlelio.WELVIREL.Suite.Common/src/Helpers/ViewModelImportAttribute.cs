using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers;

/// <summary>
/// Suite specific alias for <see cref="ViewModelImportAttribute" /> based on <see cref="ImportAttribute" />.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
internal class ViewModelImportAttribute : ImportAttribute
{
    /// <summary>
    /// Initializes an instance of the <see cref="ViewModelImportAttribute" /> class based on the exported type.
    /// </summary>
    public ViewModelImportAttribute(Type contractType) : base(
        ViewModelExportAttribute.GetViewModelContractName(contractType), typeof(object))
    {
    }
}
