/*
 * Watches the clipboard on a dedicated STA thread for JSON text whose action is "close", hands
 * that message's key to a caller-supplied callback once, and then stops. Start stores the callback
 * and launches the polling loop. The loop parses each text through TryParseJson and ends either on
 * a match or when Dispose sets the shared disposed flag. The callback runs on the monitor thread,
 * not on the UI thread.
 */
namespace Zenlelio.WELVIREL.Suite.Views.Services
{
  using Microsoft.Extensions.Logging;
  using Microsoft.Extensions.Logging.Abstractions;

  using System;
  using System.ComponentModel.Composition;
  using System.Diagnostics.CodeAnalysis;
  using System.Threading;
  using System.Windows;

  using Newtonsoft.Json;

  using Zenlelio.WELVIREL.Suite.Common.Services;

  /// <summary>
  /// The clipboard ActivationData monitor service. This class cannot be inherited.
  /// <see cref="IClipboardActivationDataMonitorServiceContract"/> implementation.
  /// </summary>
  [ExcludeFromCodeCoverage]
  [Export(typeof(IClipboardActivationDataMonitorServiceContract))]
  [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:File name should match first type name", Justification = "Reviewed.")]
  internal sealed class ClipboardActivationDataMonitorService : IClipboardActivationDataMonitorServiceContract, IDisposable
  {
    /// <summary>
    /// Only these two members are accepted: with MissingMemberHandling.Error, any extra JSON
    /// property makes parsing fail.
    /// </summary>
    private class ActivationData
    {
      [JsonProperty("key")]
      public string Key { get; set; }

      [JsonProperty("action")]
      public string Action { get; set; }
    }

    private const string _CLOSE_ACTION = "close";
    /// <summary>
    /// Milliseconds between clipboard checks, so a Dispose takes effect within about one period.
    /// </summary>
    private const int _PERIOD = 100;

    private Action<string> _ClipboardCallback;
    private Thread _ClipboardMonitor;

    private bool _IsDisposed;
    private readonly ILogger<ClipboardActivationDataMonitorService> _Logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClipboardActivationDataMonitorService"/> class.
    /// </summary>
    /// <param name="loggerFactory">Logger Factory.</param>
    [ImportingConstructor]
    public ClipboardActivationDataMonitorService(
      [Import(typeof(ILoggerFactory))] ILoggerFactory loggerFactory)
    {
      _Logger = new Logger<ClipboardActivationDataMonitorService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
    }

    /// <summary>
    /// Dispose the instance of this class.
    /// </summary>
    public void Dispose()
    {
      _IsDisposed = true;
      // Does not join or abort the thread; the loop sees the flag at its next check and exits.
      _ClipboardMonitor = null;
    }

    /// <summary>
    /// Start monitoring the clipboard.
    /// </summary>
    /// <param name="activationDataReceivedCallback">Callback method.</param>
    public void Start(Action<string> activationDataReceivedCallback)
    {
      if (_IsDisposed)
      {
        // A monitor stopped by Dispose or by a completed close match cannot be restarted, because
        // both set this same flag.
        throw new ObjectDisposedException(nameof(ClipboardActivationDataMonitorService));
      }

      _ClipboardCallback = activationDataReceivedCallback ?? throw new ArgumentNullException(nameof(activationDataReceivedCallback));

      _ClipboardMonitor = new Thread(ThreadCallback);
      // The WPF Clipboard class requires a single-threaded apartment, so the clipboard calls on
      // this thread would fail without it.
      _ClipboardMonitor.SetApartmentState(ApartmentState.STA);
      _ClipboardMonitor.Start();
    }

    private void ThreadCallback()
    {
      while (!_IsDisposed)
      {
        if (Clipboard.ContainsText())
        {
          try
          {
            string data = Clipboard.GetText();

            if (TryParseJson(data, out ActivationData activationDataObject) && activationDataObject.Action == _CLOSE_ACTION)
            {
              // Replaces the JSON message with the bare key, or with an empty string when the key
              // is absent, so the same text is not matched again. The callback still receives a
              // possibly null key.
              Clipboard.SetText(activationDataObject.Key ?? string.Empty);

              _ClipboardCallback(activationDataObject.Key);

              _IsDisposed = true;
              break;
            }
          }
          catch (Exception exception)
          {
            // Clipboard access can fail while another process holds it; the error is logged and
            // polling continues.
            _Logger.LogError(exception, "Failed to get clipboard text");
          }
        }

        Thread.Sleep(_PERIOD);
      }
    }

    private bool TryParseJson(string value, out ActivationData data)
    {
      data = null;

      if (string.IsNullOrWhiteSpace(value))
      {
        return false;
      }

      value = value.Trim();
      try
      {
        JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
        Newtonsoft.Json.Serialization.ErrorContext errorContext = null;
        jsonSettings.Error = (_, args) =>
        {
          errorContext = args.ErrorContext;
          // Marking each error handled lets deserialization continue. Only the last recorded error
          // is logged, and any recorded error makes the result false.
          args.ErrorContext.Handled = true;
        };
        jsonSettings.MissingMemberHandling = MissingMemberHandling.Error;

        data = JsonConvert.DeserializeObject<ActivationData>(value, jsonSettings);

        if (errorContext is not null)
        {
          _Logger.LogError(errorContext.Error, "Failed to parse json from clipboard text");
          return false;
        }
        // Text such as "null" deserializes to no object and gives false. For example,
        // {"key":"abc","action":"close"} gives true with Key "abc".
        return data != null;
      }
      catch (Exception e)
      {
        _Logger.LogError(e, "General error while parsing json from clipboard text");
        return false;
      }
    }
  }
}
