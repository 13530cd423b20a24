/*
 * Round-trip tests of the telemetry writer and reader over a temporary folder. Write builds a
 * TelemetryLoggerProvider whose user-data callback returns a snapshot of a list the logging action
 * may extend. It runs the action against one logger and disposes the provider. Read runs a
 * TelemetryReader over the folder, passing each file to a processor, and stops it before returning
 * what was recorded. Other tests call the Application Insights processor, the scope handling and
 * the size cap directly.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using VelvoTro.TelemetryNetCommon;
using VelvoTro.TelemetryNetCommon.Contracts;
using VelvoTro.TelemetryNetReader;
using VelvoTro.TelemetryNetReader.Contracts;
using VelvoTro.TelemetryNetWriter;
using Xunit;

namespace Suite.Tests.Telemetry;

// The writer logs into a folder the test makes; the reader reads that folder and hands each file to
// a processor that records it.
public class TelemetryTests
{
    /// <summary>
    /// Records every JObject the reader hands over, in the order of the Process calls.
    /// </summary>
    private sealed class RecordingProcessor : ITelemetryProcessor
    {
        public List<JObject> Files { get; } = new();
        public void Process(JObject telemetryData) => Files.Add(telemetryData);
    }

    /// <summary>Stands for the network tracker that the Application Insights processor sends through.</summary>
    private sealed class RecordingTracker : ITelemetryTracker
    {
        /// <summary>
        /// Traces and exceptions go into one list, so their relative order can be asserted.
        /// </summary>
        public List<ITelemetry> Tracked { get; } = new();
        public void TrackTrace(TraceTelemetry telemetry) => Tracked.Add(telemetry);
        public void TrackException(ExceptionTelemetry telemetry) => Tracked.Add(telemetry);
        public void Dispose() { }
    }

    /// <summary>
    /// One application id for the whole class. It is written into every file and is the key of the
    /// Application Insights key map.
    /// </summary>
    private static readonly Guid _AppId = Guid.NewGuid();

    // Writes the entries through an ILogger of the provider; disposing the provider closes and zips the file.
    private static string Write(Action<ILogger, List<IAuthenticatedUserData>> log, params IAuthenticatedUserData[] initialUsers)
    {
        // A fresh temporary subdirectory for each call, so tests never see each other's files.
        string dir = Directory.CreateTempSubdirectory("telemetry").FullName;
        // The callback returns this time, five minutes ahead, as the first element of its tuple,
        // together with the users.
        long until = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeMilliseconds();
        var users = new List<IAuthenticatedUserData>(initialUsers);
        // The lock matches the one the logging actions take when they add user data mid-run.
        // ToArray hands the provider a copy, so a later addition does not change a list it already
        // holds.
        var provider = new TelemetryLoggerProvider(dir, TelemetryLoggerProvider.MIN_LOGS_SIZE, _AppId, "1.2.3", null,
            _ => { lock (users) return Task.FromResult<(long, IReadOnlyList<IAuthenticatedUserData>)>((until, users.ToArray())); });
        // The action gets the same list the callback reads, so adding to it changes the user data
        // seen by entries logged afterwards.
        log(provider.CreateLogger("Category"), users);
        provider.Dispose();
        return dir;
    }

    private static List<JObject> Read(string dir, int minutesToWait = 0)
    {
        var processor = new RecordingProcessor();
        Read(dir, processor, minutesToWait);
        return processor.Files;
    }

    private static void Read(string dir, ITelemetryProcessor processor, int minutesToWait = 0)
    {
        // minutesToWait is passed on in the configuration; the file-handling test expects files
        // younger than that to be skipped.
        ITelemetryReader reader = TelemetryReader.Create(processor, new TelemetryReaderConfiguration(dir, minutesToWait));
        Task run = reader.RunAsync();
        // Only a fault raised while starting is caught here. StopAsync is then awaited for up to
        // five seconds, and the tests read the processor's results after that.
        Assert.False(run.IsFaulted);
        reader.StopAsync(TimeSpan.FromSeconds(5)).Wait();
    }

    [Fact]
    public void TheProgramGetsTheWriterWhileTelemetryIsNotSwitchedOff()
    {
        // With nothing switched off, the factory is expected to hand back the writing provider
        // itself.
        using var provider = TelemetryLoggerProvider.Create(_AppId, "1.2.3", null, null);
        Assert.IsType<TelemetryLoggerProvider>(provider);
    }

    [Fact]
    public void WrittenEntriesReachTheProcessorAnonymizedAndTheFileIsDeleted()
    {
        // Three entries go in: an information entry with event id 7 and an anonymised path, a
        // debug entry, and an error with an exception. The user has timestamp 0 and an address but
        // no third argument.
        string dir = Write((logger, _) =>
        {
            logger.LogInformation(new EventId(7, "Start"), "Opened {path}", @"C:\Users\me\a.zqs".ToTelemetryString(true));
            logger.LogDebug("below the level");
            logger.LogError(new InvalidOperationException("boom"), "Failed");
        }, new AuthenticatedUserData(0, "me@example.com"));
        // After dispose there is one zip and no json left.
        Assert.Single(Directory.GetFiles(dir, "*.zip"));
        Assert.Empty(Directory.GetFiles(dir, "*.json"));

        JObject file = Assert.Single(Read(dir));
        Assert.Equal(_AppId.ToString(), (string)file["ApplicationId"]);
        JObject[] logs = file["Logs"]!.Cast<JObject>().ToArray();
        // The debug entry is below the level and is dropped, so two entries remain.
        Assert.Equal(2, logs.Length);
        Assert.Equal(7, (int)logs[0]["EventId"]!);
        Assert.StartsWith("Opened ", (string)logs[0]["Message"]);
        // Lower-cased, so the user folder of the path must be gone in any casing.
        Assert.DoesNotContain("users", ((string)logs[0]["Message"]!).ToLowerInvariant());
        // This user was created without the third argument, and the test expects the address not
        // to appear verbatim.
        Assert.NotEqual("me@example.com", (string)logs[0]["AuthenticatedUserId"]);
        Assert.Equal("System.InvalidOperationException", (string)logs[1]["ExceptionType"]);
        // The reader deletes the file once it has been processed.
        Assert.Empty(Directory.GetFiles(dir));
    }

    [Fact]
    public void TheApplicationInsightsProcessorTracksEntriesWithAndWithoutException()
    {
        string dir = Write((logger, _) =>
        {
            logger.LogError(new InvalidOperationException("boom"), "Failed");
            logger.LogInformation("After the failure");
        }, new AuthenticatedUserData(0));
        var tracker = new RecordingTracker();

        // The key map is keyed by the application id as text. The factory ignores its argument and
        // always returns the recording tracker.
        Read(dir, new ApplicationInsightsTelemetryProcessor(new Dictionary<string, string> { [_AppId.ToString()] = "key" }, _ => tracker));

        // The error becomes an ExceptionTelemetry that carries type, exception message, Error
        // severity and the log message as a property. The information entry becomes a
        // TraceTelemetry, and both keep the logging order.
        Assert.Equal(2, tracker.Tracked.Count);
        var exception = Assert.IsType<ExceptionTelemetry>(tracker.Tracked[0]);
        Assert.Equal(("System.InvalidOperationException", "boom", SeverityLevel.Error, "Failed"),
            (exception.ExceptionDetailsInfoList[0].TypeName, exception.ExceptionDetailsInfoList[0].Message, exception.SeverityLevel, exception.Properties["Message"]));
        Assert.Equal("After the failure", Assert.IsType<TraceTelemetry>(tracker.Tracked[1]).Message);
    }

    [Fact]
    public void AChangeOfPersonalizationStartsANewFileThatKeepsTheValues()
    {
        string dir = Write((logger, users) =>
        {
            // Here the path is passed without true, unlike the anonymised path in the test that
            // writes three entries.
            logger.LogInformation("Opened {path}", "C:\\a.zqs".ToTelemetryString());
            // The sleeps put the new user data's timestamp strictly between the two entries, so
            // each entry falls on its own side of the change.
            Thread.Sleep(20);
            // A later timestamp, an address and true make the user data change while logging runs.
            lock (users) users.Add(new AuthenticatedUserData(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), "me@example.com", true));
            Thread.Sleep(20);
            logger.LogInformation("Opened {path}", "C:\\a.zqs".ToTelemetryString());
        }, new AuthenticatedUserData(0));

        List<JObject> files = Read(dir);
        Assert.Equal(2, files.Count);
        Assert.NotEqual((string)files[0]["SessionId"], (string)files[1]["SessionId"]);
        // Takes the first entry of each file and requires exactly one of them to carry the
        // address; that entry's message keeps the path as written.
        JObject personalized = files.Select(file => (JObject)file["Logs"]![0]!).Single(log => (string)log["AuthenticatedUserId"] == "me@example.com");
        Assert.Equal("Opened C:\\a.zqs", (string)personalized["Message"]);
    }

    [Fact]
    public void AChangeOfAuthenticationIdStartsANewFileWithTheNewId()
    {
        string dir = Write((logger, users) =>
        {
            logger.LogInformation("First");
            Thread.Sleep(20);
            lock (users) users.Add(new AuthenticatedUserData(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), "b@example.com", true));
            Thread.Sleep(20);
            logger.LogInformation("Second");
        }, new AuthenticatedUserData(0, "a@example.com", true));

        // The ids are sorted, so the order in which the reader returns the two files does not
        // matter.
        Assert.Equal(new[] { "a@example.com", "b@example.com" }, Read(dir).Select(file => (string)file["Logs"]![0]!["AuthenticatedUserId"]).Order());
    }

    [Fact]
    public void AScopeBegunWhileTheLevelIsNoneIsNotAttachedToLaterEntries()
    {
        string dir = Directory.CreateTempSubdirectory("telemetry").FullName;
        // Starts at LogLevel.None with no user-data callback.
        var provider = new TelemetryLoggerProvider(dir, TelemetryLoggerProvider.MIN_LOGS_SIZE, _AppId, "1.2.3", null, null, LogLevel.None);
        ILogger logger = provider.CreateLogger("Category");
        // The scope is begun and ended while nothing is logged, and the level is raised only
        // afterwards.
        using (logger.BeginScope("Ended")) { }
        provider.LogLevel = LogLevel.Information;
        logger.LogInformation("After the scope");
        provider.Dispose();

        // The later entry must carry a JSON null scope, not the ended one.
        Assert.Equal(JTokenType.Null, Read(dir).Single()["Logs"]![0]!["Scope"]!.Type);
    }

    [Fact]
    public void WithoutUserDataTheFallbackKeepsEveryEntryOfABatch()
    {
        // 20 ms apart, the three entries give at least one batch of two timestamps, however the
        // updater splits them; the provider returns no user data, so the fallback covers each batch.
        string dir = Write((logger, _) =>
        {
            logger.LogInformation("First");
            Thread.Sleep(20);
            logger.LogInformation("Second");
            Thread.Sleep(20);
            logger.LogInformation("Third");
        });

        // SelectMany flattens the files, so the check covers every entry, whichever file it landed
        // in.
        Assert.Equal(new[] { "First", "Second", "Third" }, Read(dir).SelectMany(file => file["Logs"]!).Select(log => (string)log["Message"]));
    }

    [Fact]
    public void TooYoungLockedOrUnreadableFilesAreLeftAlone()
    {
        string dir = Directory.CreateTempSubdirectory("telemetry").FullName;
        // A valid json file, a zip that is not a zip, and broken json.
        string json = Path.Combine(dir, "a.json");
        File.WriteAllText(json, "{ \"Logs\": [ { \"Message\": \"m\" } ] }");
        File.WriteAllText(Path.Combine(dir, "b.zip"), "no zip");
        File.WriteAllText(Path.Combine(dir, "c.json"), "{ no json");

        // All three were just written, so with four minutes to wait none is old enough and nothing
        // is processed.
        Assert.Empty(Read(dir, 4));
        // FileShare.None keeps the reader from opening the valid file, and the other two cannot be
        // parsed, so again nothing is processed.
        using (new FileStream(json, FileMode.Open, FileAccess.Read, FileShare.None))
            Assert.Empty(Read(dir));
        // Skipped or unreadable files stay in place.
        Assert.Equal(3, Directory.GetFiles(dir).Length);

        // Once the valid file is unlocked and no wait applies, it is processed and deleted.
        Assert.Single(Read(dir));
        Assert.False(File.Exists(json));
    }

    [Fact]
    public void TheSizeCapDeletesTheOldestWritableFilesOfTheSameApplicationOnly()
    {
        string dir = Directory.CreateTempSubdirectory("telemetry").FullName;
        string[] files = { "app_1_0_a.zip", "app_1_0_b.json", "app_1_0_c.zip", "other_d.zip" };
        foreach (string file in files)
        {
            // Four files of 1000 bytes each. The 50 ms pauses give them distinct, increasing write
            // times.
            File.WriteAllBytes(Path.Combine(dir, file), new byte[1000]);
            Thread.Sleep(50);
        }
        // The oldest file is made read-only, so the cleanup has to pass over it.
        new FileInfo(Path.Combine(dir, files[0])).IsReadOnly = true;

        // The application's prefix is given, and the test expects only b to be deleted: the oldest
        // writable file of that prefix. That leaves a, c and other_d, and the call is expected to
        // return true.
        Assert.True(TelemetryLoggerProvider.UpdaterData.CheckLogsSizeAndCleanUp(dir, "app_1_0", 2500));
        Assert.Equal(new[] { "app_1_0_a.zip", "app_1_0_c.zip", "other_d.zip" }, Directory.GetFiles(dir).Select(Path.GetFileName).Order());
        // At 500 bytes even the read-only file alone, at 1000 bytes, is over the cap, and the call
        // is expected to return false.
        Assert.False(TelemetryLoggerProvider.UpdaterData.CheckLogsSizeAndCleanUp(dir, "app_1_0", 500));
    }
}
