/*
 * Outcome of a correction step: an OK flag and an error message.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICorrectSystemResult
    {
        string ErrorMessage
        {
            get;
        }

        bool ResultStatusOk
        {
            get;
        }
    }
}
