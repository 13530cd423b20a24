using System;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Assemblies containing <see cref="UIIconBase.Parse"/>able <see cref="UIIconBase"/>s must declare the <see cref="UIIconAssemblyAttribute"/>. 
    /// Else the attribute will be ignored by the parser or will throw exceptions.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Assembly)]
    public sealed class UIIconAssemblyAttribute : System.Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="UIIconAssemblyAttribute"/>.
        /// </summary>
        public UIIconAssemblyAttribute()
        {
        }
    }
}
