/*
 * Factory for download jobs covering one file or many remote/local path pairs, with optional flags
 * for failing on file errors and logging missing files, plus an integrity validator; ClearAllJobs
 * and Dispose are also declared.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IDownloadJobServiceContract : IDisposable
    {
        IDownloadJob CreateDownloadJob(string requestingServiceName, string remoteFilePath, string localFilePath);

        /// <summary>
        /// integrityValidator takes a string and returns a bool?, so it can answer true, false or
        /// null.
        /// </summary>
        IDownloadJob CreateDownloadJob(string requestingServiceName, bool failOnFileErrors, Func<string, bool?> integrityValidator, params (string remoteFilePath, string localFilePath)[] filesToDownload);

        IDownloadJob CreateDownloadJob(string requestingServiceName, bool failOnFileErrors, bool logMissingFiles, Func<string, bool?> integrityValidator, params (string remoteFilePath, string localFilePath)[] filesToDownload);

        void ClearAllJobs();
    }
}
