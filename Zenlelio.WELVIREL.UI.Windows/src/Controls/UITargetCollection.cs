namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// The UITargetCollection class.
    /// </summary>
    public class UITargetCollection : Collection<BindingBase>
    {
    }

}
