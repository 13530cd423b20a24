/*
 * Extends the component contract with paired calls that wait on and release a semaphore.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ISimpleComponentModelServiceExContract : ISimpleComponentModelServiceContract
    {
        #region Methods

        void WaitForSemaphore();

        void ReleaseSemaphore();

        #endregion Methods
    }
}
