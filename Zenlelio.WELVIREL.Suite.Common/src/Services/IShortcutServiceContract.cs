/*
 * Runs a shortcut from one execution string and reports a bool asynchronously.
 */
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface IShortcutServiceContract
    {
        #region Methods

        Task<bool> ExecuteAsync(string executionString);

        #endregion Methods
    }
}
