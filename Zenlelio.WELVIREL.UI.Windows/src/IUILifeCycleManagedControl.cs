/*
 * Gives a control explicit Initialize and Release steps for its lifecycle.
 */
namespace Zenlelio.WELVIREL.UI.Windows
{
    internal interface IUILifeCycleManagedControl
    {
        void Initialize();
        void Release();
    }
}
