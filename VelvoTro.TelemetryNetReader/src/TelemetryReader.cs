/*
 * Polls the configured telemetry log directory every 10 seconds. Each ready file is parsed into a
 * JObject, handed to the ITelemetryProcessor and then deleted. Zip archives are read at once,
 * while plain .json files are read only once they are MinutesToWaitBeforeProcessingFile minutes
 * old. Create returns a NullTelemetryReader instead when the no-telemetry setting is true.
 * RunAsync starts the loop once and keeps its task in _Task, and StopAsync cancels the token and
 * waits for that task up to a timeout.
 */
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelvoTro.TelemetryNetCommon;
using VelvoTro.TelemetryNetCommon.Contracts;
using VelvoTro.TelemetryNetReader.Contracts;

namespace VelvoTro.TelemetryNetReader
{
    public sealed class TelemetryReader : ITelemetryReader
    {
        /// <summary>
        /// Returned by Create when the no-telemetry setting is true; it has the same start and stop
        /// lifecycle as the outer class, but its loop only sleeps and never reads files or calls a
        /// processor.
        /// </summary>
        internal class NullTelemetryReader : ITelemetryReader
        {
            private Task _Task = null;
            private CancellationTokenSource _CancellationTokenSource = null;
            private CancellationToken _CancellationToken;

            public async Task RunAsync()
            {
                InterlockedHelpers.ExchangeObjectThreadSafe(ref _Task, InterlockedHelpers.GetObjectThreadSafe(ref _Task) ?? RunAsyncInt());
                await InterlockedHelpers.GetObjectThreadSafe(ref _Task);
            }

            /// <summary>
            /// Cancels the task if it is running and waits until it is finished.
            /// </summary>
            public async Task StopAsync(TimeSpan timeout)
            {
                // cancel the task
                _CancellationTokenSource?.Cancel();
                _CancellationTokenSource?.Dispose();
                _CancellationTokenSource = null;

                // wait for the task to finish, at most for the given timeout
                Task task = InterlockedHelpers.ExchangeObjectThreadSafe(ref _Task, null);
                if (task != null)
                {
                    await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false);
                    if (task.IsCompleted)
                        task.Dispose();
                }
            }

            private async Task RunAsyncInt()
            {
                _CancellationTokenSource = new CancellationTokenSource();
                _CancellationToken = _CancellationTokenSource.Token;
                await Run().ConfigureAwait(false);
            }

            private async Task Run()
            {
                while (!_CancellationToken.IsCancellationRequested)
                {
                    // Cancellation ends this delay with a TaskCanceledException, so the task
                    // finishes as cancelled and a caller awaiting RunAsync sees that exception.
                    await Task.Delay(TimeSpan.FromSeconds(60), _CancellationToken).ConfigureAwait(false);
                }
            }

            public bool IsRunning => InterlockedHelpers.GetObjectThreadSafe(ref _Task) != null;
        }

        private readonly ITelemetryProcessor _Processor;
        private readonly TelemetryReaderConfiguration _Configuration;

        private Task _Task = null;
        private CancellationTokenSource _CancellationTokenSource = null;
        private CancellationToken _CancellationToken;

        internal TelemetryReader(ITelemetryProcessor processor, TelemetryReaderConfiguration configuration)
        {
            _Processor = processor ?? throw new ArgumentNullException(nameof(processor));
            // A null configuration falls back to the default, which is the path from
            // TelemetryDefaultSettings and a 4-minute wait.
            _Configuration = configuration ?? TelemetryReaderConfiguration.CreateDefaultConfiguration();
        }

        public static ITelemetryReader Create(ITelemetryProcessor processor, TelemetryReaderConfiguration configuration = null)
        {
            return Create(TelemetryDefaultSettings.GetNoTelemetryDataValue(), processor, configuration);
        }

        /// <summary>
        /// When noTelemetryDataValue is true the processor is never checked or used; otherwise the
        /// constructor rejects a null processor.
        /// </summary>
        internal static ITelemetryReader Create(bool noTelemetryDataValue, ITelemetryProcessor processor, TelemetryReaderConfiguration configuration)
        {
            return noTelemetryDataValue
                       ? new NullTelemetryReader()
                       : new TelemetryReader(processor, configuration);
        }

        public async Task RunAsync()
        {
            // The ?? invokes RunAsyncInt only when no task is stored yet, so a second RunAsync
            // call awaits the existing loop instead of starting another.
            InterlockedHelpers.ExchangeObjectThreadSafe(ref _Task, InterlockedHelpers.GetObjectThreadSafe(ref _Task) ?? RunAsyncInt());
            await InterlockedHelpers.GetObjectThreadSafe(ref _Task);
        }

        /// <summary>
        /// Cancels the task if it is running and waits until it is finished.
        /// </summary>
        public async Task StopAsync(TimeSpan timeout)
        {
            // cancel the task
            _CancellationTokenSource?.Cancel();
            _CancellationTokenSource?.Dispose();
            _CancellationTokenSource = null;

            // wait for the task to finish, at most for the given timeout
            Task task = InterlockedHelpers.ExchangeObjectThreadSafe(ref _Task, null);
            if (task != null)
            {
                // WhenAny does not rethrow the loop's cancellation or failure, so StopAsync
                // returns normally once the task ends or the timeout elapses, whichever comes
                // first.
                await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false);
                // A task can only be disposed once it has completed; after a timeout the
                // still-running task is just dropped from _Task.
                if (task.IsCompleted)
                    task.Dispose();
            }
        }

        private async Task RunAsyncInt()
        {
            // Run reads this copied token, which stays usable after StopAsync has disposed the
            // source and set it to null.
            _CancellationTokenSource = new CancellationTokenSource();
            _CancellationToken = _CancellationTokenSource.Token;
            await Run().ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the whole stream as text and parses it as one JSON object; malformed JSON yields
        /// null, which leaves the file in place for a later pass.
        /// </summary>
        private static JObject ReadJSonFromStream(Stream jsonFileStream)
        {
            if (jsonFileStream == null)
                throw new ArgumentNullException(nameof(jsonFileStream));

            try
            {
                using (StreamReader streamReader = new StreamReader(jsonFileStream))
                    return JObject.Parse(streamReader.ReadToEnd());
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        private async Task Run()
        {
            // Each pass handles zip files first, then .json files that are old enough, then sleeps
            // 10 seconds.
            while (!_CancellationToken.IsCancellationRequested)
            {
                // One timestamp per pass, shared by both file types, so every file's age is
                // measured against the same moment.
                DateTime now = DateTime.UtcNow;
                if (Directory.Exists(_Configuration.TelemetryLogDirectory))
                {
                    // zipped data log files, no need to wait
                    ProcessAllFilesOfType(_Configuration.TelemetryLogDirectory, now, "*.zip", 0, ReadJsonFromZip);
                    // unzipped data log files, wait the configured minutes, because the sending process can only zip them after this time
                    ProcessAllFilesOfType(_Configuration.TelemetryLogDirectory, now, "*.json", _Configuration.MinutesToWaitBeforeProcessingFile, ReadJSonFromStream);
                }
                // start this every 10 sec
                await Task.Delay(TimeSpan.FromSeconds(10), _CancellationToken).ConfigureAwait(false);
            }
        }

        private void ProcessAllFilesOfType(string basePath, DateTime now, string fileEnding, int minMinutesToWait, Func<FileStream, JObject> readFileFunc)
        {
            string[] logFilesToProcess = Directory.GetFiles(basePath, fileEnding);
            foreach (string logFileToProcess in logFilesToProcess)
            {
                FileInfo fileInfo = new FileInfo(logFileToProcess);
                JObject jsonContent = ReadJsonFromFile(fileInfo, now, minMinutesToWait, readFileFunc);
                // Files that are too young, locked or unparsable, or that hold an empty object
                // such as {}, are left untouched and looked at again on the next pass.
                if (jsonContent != null && jsonContent.HasValues)
                {
                    try
                    {
                        // An exception from the processor is caught here, and the outer finally
                        // still deletes the file, so a file whose content reached the processor is
                        // removed either way.
                        try
                        {                            
                            _Processor.Process(jsonContent);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    finally
                    {
                        fileInfo.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the file is younger than minMinutesToWait or cannot be opened
        /// exclusively; otherwise readFunc turns the opened stream into JSON.
        /// </summary>
        private static JObject ReadJsonFromFile(FileInfo file, DateTime now, int minMinutesToWait, Func<FileStream, JObject> readFunc)
        {
            // Creation time is converted to UTC to match the UtcNow stamp taken in Run. With the
            // default 4 minutes, a .json file created 3 minutes before the pass gives 3 < 4 and is
            // skipped, while one created 5 minutes before is read; zip files pass 0.
            TimeSpan timeSinceCreation = now - file.CreationTime.ToUniversalTime();

            if (timeSinceCreation.TotalMinutes < minMinutesToWait)
                return null;

            // check whether the file can be accessed (could be opened exclusively by the logger)
            if (!FileHelpers.IsFileCouldBeOpened(file, FileAccess.Read, FileShare.None))
                return null;

            // open the file
            using (FileStream logFileToReadFileStream = new FileStream(file.FullName, FileMode.Open))
            {
                // read the file
                return readFunc(logFileToReadFileStream);
            }
        }

        /// <summary>
        /// Reads only the first archive entry, because Select is lazy and FirstOrDefault stops
        /// after one element. An empty archive gives null, and an invalid first entry gives null
        /// without the rest being tried.
        /// </summary>
        private static JObject ReadJsonFromZip(FileStream fileStream)
        {
            try
            {
                using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read))
                    return zipArchive.Entries.Select(entry =>
                    {
                        using (Stream entryStream = entry.Open())
                            return ReadJSonFromStream(entryStream);
                    }).FirstOrDefault();
            }
            catch (InvalidDataException)
            {
                // file has no valid zip content, it is no JSON file
                return null;
            }
        }

        /// <summary>
        /// return true, if the task is running/scheduled
        /// </summary>
        public bool IsRunning => InterlockedHelpers.GetObjectThreadSafe(ref _Task) != null;
    }
}
