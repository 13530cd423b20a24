namespace Zenlelio.WELVIREL.Suite.Views.Services
{
  using Microsoft.Extensions.Logging;

  using System;
  using System.ComponentModel.Composition;
  using System.Diagnostics.CodeAnalysis;
  using System.Threading;
  using System.Windows;
  using System.Windows.Threading;
  using System.Threading.Tasks;

  using Zenlelio.WELVIREL.Suite.Common;
  using Zenlelio.WELVIREL.Suite.Common.Services;

  /// <summary>
  /// This class provides methods for working with the main UI thread.
  /// </summary>
  [Export(typeof(IMainThreadServiceContract))]
  [ExcludeFromCodeCoverage]
  internal class MainThreadService : IMainThreadServiceContract
  {
    private readonly ILogger<MainThreadService> _Logger;
    private SynchronizationContext _SynchronizationContext;

    [ImportingConstructor]
    public MainThreadService(
      [Import(typeof(ILoggerFactory))] ILoggerFactory loggerFactory)
    {
      _Logger = new Logger<MainThreadService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
      _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Determines whether the calling thread is paired with the main UI <see cref="Dispatcher"/>, and thus is allowed to make calls on that main UI dispatcher.
    /// </summary>
    /// <returns>true, if the calling thread is the main UI thread; otherwise, false.</returns>
    public bool CheckAccess()
    {
      // Returns false when there is no application or its dispatcher has begun shutting down.
      return Dispatcher?.CheckAccess() ?? false;
    }

    /// <summary>
    /// Executes the specified delegate with the specified priority synchronously inside main UI dispatcher thread.
    /// </summary>
    /// <param name="action">A delegate to invoke.</param>
    /// <param name="priority">The priority.</param>
    /// <returns> true, when the main UI <see cref="Dispatcher"/> could be invoked, otherwise false. </returns>
    public bool Invoke(System.Action action, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      try
      {
        var dispatcher = Dispatcher;
        if (dispatcher is null)
        {
          return false;
        }
        // Blocks the caller until the action has run on the UI thread. Calling this from the UI
        // thread runs the action inline. Exceptions from the action are logged and rethrown.
        dispatcher.Invoke(action, (DispatcherPriority)priority);
        return true;
      }
      catch (Exception exception)
      {
        _Logger.LogError(exception, "Error while invoking action in main thread");
        throw;
      }
    }

    /// <summary>
    /// Executes the specified <see cref="Func{T}"/> with the specified priority synchronously inside main UI dispatcher thread.
    /// </summary>
    /// <param name="func">The func.</param>
    /// <param name="priority">The priority.</param>
    /// <typeparam name="TResult">The type of the result of the invocation.</typeparam>
    /// <returns>
    /// The <see cref="Tuple{T1,T2}"/>. Item1 is true if the func could be executed, otherwise false; Item2 is the result of the func.
    /// </returns>
    public (bool, TResult) Invoke<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      try
      {
        var dispatcher = Dispatcher;
        // A null func returns (false, default) without invoking, while the action overloads pass a
        // null action on to the dispatcher.
        if (dispatcher is null || func is null)
        {
          return (false, default);
        }

        var result = dispatcher.Invoke(func, (DispatcherPriority)priority);
        return (true, result);
      }
      catch (Exception exception)
      {
        // Logged with "async" wording even though this overload is synchronous.
        _Logger.LogError(exception, "Error while invoking func in main thread async");
        throw;
      }
    }

    /// <summary>
    /// Executes the specified delegate with the specified priority asynchronously inside main UI dispatcher thread.
    /// </summary>
    /// <param name="action">A delegate to invoke.</param>
    /// <param name="priority">The priority.</param>
    /// <returns> true, when the main UI <see cref="Dispatcher"/> could be invoked, otherwise false. </returns>
    public async Task<bool> InvokeAsync(System.Action action, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      try
      {
        var dispatcher = Dispatcher;
        if (dispatcher is null)
        {
          return false;
        }

        // The continuation resumes on the caller's context, because ConfigureAwait is not used
        // here.
        await dispatcher.InvokeAsync(action, (DispatcherPriority)priority);
        return true;
      }
      catch (Exception exception)
      {
        _Logger.LogError(exception, "Error while invoking action in main thread async");
        throw;
      }
    }

    /// <summary>
    /// Executes the specified <see cref="Func{T}"/> with the specified priority asynchronously inside main UI dispatcher thread.
    /// </summary>
    /// <param name="func">The func.</param>
    /// <param name="priority">The priority.</param>
    /// <typeparam name="TResult">The type of the result of the invocation.</typeparam>
    /// <returns>
    /// The <see cref="Tuple{T1,T2}"/>. Item1 is true if the func could be executed, otherwise false; Item2 is the result of the func.
    /// </returns>
    public async Task<(bool, TResult)> InvokeAsync<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      try
      {
        var dispatcher = Dispatcher;
        if (dispatcher is null || func is null)
        {
          return (false, default);
        }

        var result = await dispatcher.InvokeAsync(func, (DispatcherPriority)priority);
        return (true, result);
      }
      catch (Exception exception)
      {
        _Logger.LogError(exception, "Error while invoking func in main thread async");
        throw;
      }
    }

    /// <summary>
    /// Checks whether the calling thread is the main UI thread and when it is true the specified delegate is executed synchronously. Otherwise it will be executed inside main UI dispatcher thread.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="priority">The priority.</param>
    /// <returns> true, when the main UI <see cref="Dispatcher"/> could be invoked, otherwise false. </returns>
    public bool CheckAccessAndInvoke(System.Action action, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      var result = true;
      if (CheckAccess())
      {
        // On the UI thread a null action is skipped and still reports true.
        action?.Invoke();
      }
      else
      {
        result = Invoke(action, priority);
      }
      return result;
    }

    /// <summary>
    /// Checks whether the calling thread is the main UI thread and when it is true the specified <see cref="Func{T}"/> is executed synchronously. Otherwise it will be executed inside main UI dispatcher thread.
    /// </summary>
    /// <param name="func">The func.</param>
    /// <param name="priority">The priority.</param>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    /// <returns>
    /// The <see cref="Tuple{T1,T2}"/>. Item1 is true if the func could be executed, otherwise false; Item2 is the result of the func.
    /// </returns>
    public (bool, TResult) CheckAccessAndInvoke<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      // On the UI thread the func runs inline and the priority is ignored; otherwise the call is
      // dispatched and waits for the result.
      return CheckAccess() ? (func is null) ? (false, default) : (true, func()) : Invoke(func, priority);
    }

    /// <summary>
    /// Checks whether the calling thread is the main UI thread and when it is true the specified delegate is executed synchronously. Otherwise it will be executed inside main UI dispatcher thread.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="priority">The priority.</param>
    /// <returns> true, when the main UI <see cref="Dispatcher"/> could be invoked, otherwise false. </returns>
    public async Task<bool> CheckAccessAndInvokeAsync(System.Action action, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      var result = true;
      if (CheckAccess())
      {
        action?.Invoke();
      }
      else
      {
        // ConfigureAwait(false), so code after the await may resume on a pool thread.
        result = await InvokeAsync(action, priority).ConfigureAwait(false);
      }
      return result;
    }

    /// <summary>
    /// Checks whether the calling thread is the main UI thread and when it is true the specified <see cref="Func{T}"/> is executed synchronously. Otherwise it will be executed inside main UI dispatcher thread.
    /// </summary>
    /// <param name="func">The func.</param>
    /// <param name="priority">The priority.</param>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    /// <returns>
    /// The <see cref="Tuple{T1,T2}"/>. Item1 is true if the func could be executed, otherwise false; Item2 is the result of the func.
    /// </returns>
    public async Task<(bool, TResult)> CheckAccessAndInvokeAsync<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.ApplicationIdle)
    {
      return CheckAccess() ? (func is null) ? (false, default) : (true, func()) : await InvokeAsync<TResult>(func, priority).ConfigureAwait(false);
    }

    public SynchronizationContext SynchronizationContext
    {
      get
      {
        // Lazily set once. If two threads race, CompareExchange keeps the first stored value, but
        // the loser still returns its own instance for that call.
        var synchronizationContext = Volatile.Read(ref _SynchronizationContext);
        if (synchronizationContext is null)
        {
          // Captures the caller's current context, which may not belong to the UI thread when
          // first read off it. When there is no context and no dispatcher, the fallback is built
          // with a null dispatcher.
          synchronizationContext = SynchronizationContext.Current ?? new System.Windows.Threading.DispatcherSynchronizationContext(Dispatcher);
          Interlocked.CompareExchange(ref _SynchronizationContext, synchronizationContext, null);
        }
        return synchronizationContext;
      }
    }

    /// <summary>
    /// Read on every use instead of being cached, so it follows Application.Current.
    /// </summary>
    private static System.Windows.Threading.Dispatcher Dispatcher
    {
      get
      {
        var dispatcher = Application.Current?.Dispatcher;
        // A null result means "no usable dispatcher": no application, or shutdown has started.
        // Every invoke path then returns false.
        return (dispatcher?.HasShutdownStarted ?? true) ? null : dispatcher;
      }
    }
  }
}
