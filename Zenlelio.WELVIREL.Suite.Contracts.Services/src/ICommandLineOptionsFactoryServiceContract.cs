/*
 * Takes command-line options and returns an integer result.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICommandLineOptionsFactoryServiceContract
    {
        int ExportService(IReadOnlyList<string> options);
    }
}
