/*
 * Partial ResourceDictionary class, named with its full namespace; its parameterless constructor
 * adds no work.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Zui
{
    internal partial class RDuiuniformraster : System.Windows.ResourceDictionary
    {
        public RDuiuniformraster()
        {
        }
    }
}
