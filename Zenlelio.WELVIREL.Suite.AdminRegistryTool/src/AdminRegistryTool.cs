/*
 * Writes string values into the Windows registry, either once from command-line arguments or
 * repeatedly from requests sent over a named pipe. Main registers a MEF composition container over
 * SuiteModels.dll, gets a logger factory from it, and picks the mode from the arguments. In pipe
 * mode the tool connects as a client, sends its process id, then reads '#'-separated requests,
 * persists each one and answers True or False. A ten-minute inactivity timer, restarted after
 * every request, ends the process. Both modes go through PersistInRegistry, which logs failures
 * instead of throwing.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipes;

using Microsoft.Extensions.Logging;
using Microsoft.Win32;

using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Helpers;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.AdminRegistryTool;

[ExcludeFromCodeCoverage]
static class AdminRegistryTool
{
    const string _LOG_FILE_NAME = "SuiteAdminRegistryTool.log";

    private static ILogger _Logger;
    private static System.Timers.Timer _Timer;

    static void Main(string[] args)
    {
        // The initialiser is assigned before Instance is read on the next line. BaseDirectory
        // normally ends with a path separator, so plain concatenation yields a full path to
        // SuiteModels.dll.
        SimpleComponentModelHelper.CompositionContainerInitialiser =
            () => new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(AppDomain.CurrentDomain.BaseDirectory + "SuiteModels.dll")),
            Array.Empty<ExportProvider>());
        var loggerFactory = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ILoggerFactoryServiceContract>();
        // The expected form is key, name, value, log level, for example
        // "HKEY_LOCAL_MACHINE\Software\X Name Val Debug". TryParse also accepts numeric levels
        // such as "1". If the level does not parse, control falls through to the error branch.
        if (args.Length == 4 && Enum.TryParse<LogLevel>(args[3], out LogLevel logLevel))
        {
            var factory = loggerFactory?.ExportLoggerFactory(logLevel, _LOG_FILE_NAME);
            if(factory == null)
                throw new Exception("No logger factory is exported.");
            _Logger = factory.CreateLogger(nameof(AdminRegistryTool));
            PersistInRegistry(args[0], args[1], args[2]);
            return;
        }

        if (args.Length == 2 && string.Equals(args[0], "openInterprocessCommunicationPipe", StringComparison.OrdinalIgnoreCase) &&
            Enum.TryParse<LogLevel>(args[1], out LogLevel level))
        {
            var factory = loggerFactory?.ExportLoggerFactory(level, _LOG_FILE_NAME);
            if (factory == null)
                throw new Exception("No logger factory is exported.");
            _Logger = factory.CreateLogger(nameof(AdminRegistryTool));
            // The timer is set to 600000 ms. Because AutoReset is false, it fires once unless it
            // is restarted after a request. It is started before Connect, so a server that never
            // appears still ends the process after ten minutes.
            _Timer = new System.Timers.Timer(TimeSpan.FromMinutes(10).TotalMilliseconds);
            _Timer.Elapsed += Timer_Elapsed;
            _Timer.AutoReset = false;
            _Timer.Start();
            CreatePipeAndPerformJobs();
            return;
        }

        var factoryError = loggerFactory?.ExportLoggerFactory(LogLevel.Error, _LOG_FILE_NAME);
        if (factoryError == null)
            throw new Exception("No logger factory is exported.");
        _Logger = factoryError.CreateLogger(nameof(AdminRegistryTool));
        _Logger.LogError("Wrong (number of) program arguments. Either provide three arguments : 'registryKey name value' for persist an entry in local machine part of registry " +
            "or pass 'openInterprocessCommunicationPipe' to provide them in a named pipe connection!");
    }

    /// <summary>
    /// This runs on a thread-pool thread. Environment.Exit terminates the process even while the
    /// main thread is blocked in Connect or ReadString.
    /// </summary>
    private static void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        _Logger.LogDebug("Timer expired, exit process ...");
        Environment.Exit(0);
    }

    /// <summary>
    /// Create a pipe connection to server, and read orders for registry setting in local machine key part until closing signal arrives!
    /// </summary>
    private static void CreatePipeAndPerformJobs()
    {
        try
        {
            // "." addresses the local machine. The Identification level lets the pipe server learn
            // who the client is without impersonating it.
            using (NamedPipeClientStream client = new NamedPipeClientStream(
                              ".", "DALNETROSuiteRegistrySettingPersisting", PipeDirection.InOut,
                              PipeOptions.None, System.Security.Principal.TokenImpersonationLevel.Identification))
            {
                client.Connect();
                _Logger.LogDebug("Started pipe client...");
                var psd = new ProcessStreamData(client);
                // The process id is always the first message on the pipe, before any request is
                // read.
                psd.WriteString(Environment.ProcessId.ToString());
                _Logger.LogDebug("Sent own process ip");
                string line;
                // The loop ends on the "#EXIT#" message (an exact, case-sensitive match) or when a
                // read returns null.
                while ((line = psd.ReadString()) != null)
                {
                    _Logger.LogDebug("Read string {readLine} from pipe!", line);
                    if (line.Equals("#EXIT#"))
                    {
                        _Logger.LogDebug("Received exit  - close {assemblyName}", typeof(AdminRegistryTool).Assembly.GetName().Name);
                        client.Close();
                        return;
                    }
                    var persistingResult = ExtractParameterAndPersistInRegistry(line);
                    // Each request gets exactly one reply: bool.ToString yields "True" or "False".
                    psd.WriteString(persistingResult.ToString());
                    _Timer.Stop();
                    _Timer.Start();
                }
            }
        }
        catch (Exception ex)
        {
            // Any pipe or I/O failure is logged here, and then Main returns, ending the process.
            _Logger.LogError(ex, "There was an exception while running this program");
        }
    }

    /// <summary>
    /// split the parameter to three parts and write them to local machine part od registry. The parameter is a single string that was separated by # 
    /// it contains : 'registryPath#nameOfValue#value'.
    /// </summary>
    private static bool ExtractParameterAndPersistInRegistry(string parameter)
    {
        try
        {
            // With a limit of 3, surplus separators stay in the value. "A#B#C#D" gives "A", "B"
            // and "C#D", while "A#B" gives two parts and is rejected.
            var registryAndValueToBePersisted = parameter.Split(['#'], 3);
            if (registryAndValueToBePersisted.Length != 3)
            {
                _Logger.LogError("There have to be three arguments, separated by # : 'registryPath#nameOfValue#value' !");
                return false;
            }

            return PersistInRegistry(registryAndValueToBePersisted[0], registryAndValueToBePersisted[1], registryAndValueToBePersisted[2]);
        }
        catch (ArgumentOutOfRangeException e)
        {
            _Logger.LogError(e, "There was an exception splitting {parameter} to three valid parts for persisting in registry!", parameter);
        }
        return false;
    }

    /// <summary>
    /// Use the Registry class to write to local machine part of registry. The function returns if successfull.
    /// </summary>
    private static bool PersistInRegistry(string key, string name, string value)
    {
        try
        {
            _Logger.LogDebug("Set key {key} for {name} to {value}", key, name, value);
            // The key must begin with a registry root name such as HKEY_LOCAL_MACHINE, and a
            // missing subkey is created. A string value is stored as REG_SZ. An invalid root or a
            // lack of rights throws, which is caught below.
            Registry.SetValue(key, name, value);
            return true;
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "There was an exception persisting '{name}' with '{value}' for key '{key}' in local machine part of registry!",
                name, value, key);
        }
        return false;
    }
}
