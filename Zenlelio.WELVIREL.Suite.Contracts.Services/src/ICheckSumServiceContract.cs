/*
 * Computes a checksum string for the file at a given path.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICheckSumServiceContract
    {
        string CalculateCheckSum(string filePath);
    }
}
