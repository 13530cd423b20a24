/*
 * Runs a data-processing step in two phases, setup and then transform, for subclasses that supply
 * the work. SetupAsync stores the input settings, calls the overridable SetupAsyncInt and, in a
 * continuation, keeps the settings it returns and appends its errors. TransformAsync passes those
 * output settings and the input parts to the abstract TransformAsyncInt, and its continuation
 * keeps the returned settings and parts and appends more errors. Each phase's task is published
 * through InterlockedHelpers, so later calls can return the stored task and DisposeAsync can await
 * both. Protected static helpers pick settings or parts of a given type and report problems as
 * localization data instead of throwing.
 */
namespace Zenlelio.WELVIREL.Suite.Data;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

/// <summary>
/// OutputParts is implemented explicitly, so the debugger view casts to the interface; the count
/// shows empty until a transform continuation has run.
/// </summary>
[DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, OutputParts.Count = {((IDataProcessingStage)this).OutputParts?.Count}")]
internal abstract class DataProcessingStage
    : IDataProcessingStage
    , IAsyncDisposable
{
    /// <summary>
    /// Written only through InterlockedHelpers.ExchangeObjectThreadSafe and read only through the
    /// SetupTask and TransformTask getters.
    /// </summary>
    private Task _SetupTask;
    private Task _TransformTask;

    private IReadOnlyList<IDataProcessingSetting> _InputSettings;
    private IReadOnlyList<IDataProcessingSetting> _OutputSettings;

    private IReadOnlyList<IDataProcessingPart> _InputParts;
    private IReadOnlyList<IDataProcessingPart> _OutputParts;

    /// <summary>
    /// Errors build up across both phases: one setup error followed by two transform errors gives a
    /// list of three, in that order.
    /// </summary>
    private IReadOnlyList<ILocalizationData> _Errors;

    public DataProcessingStatus Status
    {
        get
        {
            return InternalStatus;
        }
    }

    /// <summary>
    /// Subclasses move the stage through its states here; Status is only a public read of this
    /// value.
    /// </summary>
    protected DataProcessingStatus InternalStatus
    {
        get;
        set;
    }

    private Task SetupTask
    {
        get
        {
            return InterlockedHelpers.GetObjectThreadSafe(ref this._SetupTask);
        }
    }

    private Task TransformTask
    {
        get
        {
            return InterlockedHelpers.GetObjectThreadSafe(ref this._TransformTask);
        }
    }

    /// <summary>
    /// Subclasses read the raw inputs here, while the interface members also expose the outputs and
    /// errors.
    /// </summary>
    protected IReadOnlyList<IDataProcessingSetting> InputSettings => this._InputSettings;

    protected IReadOnlyList<IDataProcessingPart> InputParts => this._InputParts;

    IReadOnlyList<IDataProcessingSetting> IDataProcessingStage.InputSettings
    {
        get
        {
            return this._InputSettings;
        }
    }

    IReadOnlyList<IDataProcessingSetting> IDataProcessingStage.OutputSettings
    {
        get
        {
            return this._OutputSettings;
        }
    }

    IReadOnlyList<IDataProcessingPart> IDataProcessingStage.InputParts
    {
        get
        {
            return this._InputParts;
        }
    }

    IReadOnlyList<IDataProcessingPart> IDataProcessingStage.OutputParts
    {
        get
        {
            return this._OutputParts;
        }
    }

    IReadOnlyList<ILocalizationData> IDataProcessingStage.Errors
    {
        get
        {
            return this._Errors;
        }
    }

    /// <summary>
    /// A stage whose phases were never started awaits nothing. If the setup task faulted or was
    /// canceled, the first await rethrows and the transform task is not awaited.
    /// </summary>
    public virtual async ValueTask DisposeAsync()
    {
        var setupTask = this.SetupTask;

        if (setupTask != null)
        {
            await setupTask.ConfigureAwait(false);
        }

        var transformTask = this.TransformTask;

        if (transformTask != null)
        {
            await transformTask.ConfigureAwait(false);
        }
    }

    public Task SetupAsync(CancellationToken cancellationToken)
    {
        return SetupAsync(Array.Empty<IDataProcessingSetting>(), cancellationToken);
    }

    public Task SetupAsync(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
    {
        // Setup runs at most once while the status stays past NotInitialized; later calls get the
        // stored task, and a missing one throws because a non-initial status is expected to come
        // with a stored task.
        if (this.Status != DataProcessingStatus.NotInitialized)
        {
            return this.SetupTask ?? throw new NullReferenceException("The SetupTask should be not null at this point");
        }

        // A null list becomes empty, so SetupAsyncInt and the helpers never see null input
        // settings.
        this._InputSettings = settings ?? Array.Empty<IDataProcessingSetting>();

        Task task;

        // An already canceled token skips SetupAsyncInt entirely, marks the stage Canceled and
        // stores a canceled task, so repeat calls return that task.
        if (cancellationToken.IsCancellationRequested)
        {
            this.InternalStatus = DataProcessingStatus.Canceled;
            task = Task.FromCanceled<IReadOnlyList<IDataProcessingSetting>>(cancellationToken);

            InterlockedHelpers.ExchangeObjectThreadSafe(ref this._SetupTask, task);

            return task;
        }

        var setupTask = this.SetupAsyncInt(this._InputSettings, cancellationToken);

        // A task still in the Created state was never started and would never finish, so its
        // continuation, and the returned task, would hang.
        if (setupTask == null || setupTask.Status == TaskStatus.Created)
        {
            throw new Exception("The returned task must be run");
        }

        // Passing the token to ContinueWith means that canceling it before the continuation runs
        // skips the assignments and leaves the returned task canceled. If the setup task faulted,
        // reading t.Result throws, so the returned task faults too.
        task = setupTask.ContinueWith(t =>
        {
            // The settings returned by setup, not the input settings, are what the transform phase
            // later receives.
            this._OutputSettings = t.Result.settings ?? Array.Empty<IDataProcessingSetting>();
            this._Errors = (this._Errors ?? Array.Empty<ILocalizationData>()).Concat(t.Result.errors ?? Array.Empty<ILocalizationData>()).ToList();
        },
        cancellationToken);

        InterlockedHelpers.ExchangeObjectThreadSafe(ref this._SetupTask, task);

        return task;
    }

    public Task TransformAsync(CancellationToken cancellationToken)
    {
        return TransformAsync(Array.Empty<IDataProcessingPart>(), cancellationToken);
    }

    public Task TransformAsync(IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
    {
        // Once a transform task is stored, every call returns it, whatever parts or token are
        // passed.
        var task = this.TransformTask;

        if (task != null)
        {
            return task;
        }

        // Without a successful setup there is nothing to transform, so a completed task is
        // returned and nothing is stored.
        if (this.Status is DataProcessingStatus.NotInitialized or DataProcessingStatus.Failed)
        {
            return Task.CompletedTask;
        }

        // Finished or canceled stages also yield a completed task, so only other states, such as
        // ReadyToRun after default setup, reach the transform.
        if (this.Status is DataProcessingStatus.Completed or DataProcessingStatus.Canceled)
        {
            return Task.CompletedTask;
        }

        this._InputParts = parts ?? Array.Empty<IDataProcessingPart>();

        if (cancellationToken.IsCancellationRequested)
        {
            this.InternalStatus = DataProcessingStatus.Canceled;
            task = Task.FromCanceled(cancellationToken);

            InterlockedHelpers.ExchangeObjectThreadSafe(ref this._TransformTask, task);

            return task;
        }

        // _OutputSettings is filled only by setup's continuation, so the setup task should be
        // awaited before this call.
        var transformTask = TransformAsyncInt(this._OutputSettings, this._InputParts, cancellationToken);

        if (transformTask == null || transformTask.Status == TaskStatus.Created)
        {
            throw new Exception("The returned task must be run");
        }

        task = transformTask.ContinueWith(t =>
        {
            // The transform may replace the setup's settings; a null result is stored as an empty
            // list rather than keeping the earlier ones.
            this._OutputSettings = t.Result.settings ?? Array.Empty<IDataProcessingSetting>();
            this._OutputParts = t.Result.parts ?? Array.Empty<IDataProcessingPart>();
            this._Errors = (this._Errors ?? Array.Empty<ILocalizationData>()).Concat(t.Result.errors ?? Array.Empty<ILocalizationData>()).ToList();
        },
        cancellationToken);

        InterlockedHelpers.ExchangeObjectThreadSafe(ref this._TransformTask, task);

        return task;
    }

    protected virtual Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
    {
        // The default setup accepts any settings unchanged and always reports ready with no
        // errors; overrides must set a status themselves, or TransformAsync treats the stage as
        // not initialized.
        this.InternalStatus = DataProcessingStatus.ReadyToRun;

        return Task.FromResult((settings, Array.Empty<ILocalizationData>() as IReadOnlyList<ILocalizationData>));
    }

    protected abstract Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken);

    /// <summary>
    /// Returns true only if exactly one setting is of type TSetting or a type derived from it;
    /// setting is default when false.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetSingleSetting<TSetting>(IReadOnlyList<IDataProcessingSetting> settings, out TSetting setting, out ILocalizationData error)
        where TSetting : IDataProcessingSetting
    {
        (setting, error) = GetSingleItem<IDataProcessingSetting, TSetting>(settings);

        // Success is judged by the error alone, so a matching item counts even if it is itself a
        // default value.
        return error == null;
    }

    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetLastSetting<TSetting>(IReadOnlyList<IDataProcessingSetting> settings, out TSetting setting, out ILocalizationData error)
        where TSetting : IDataProcessingSetting
    {
        (setting, error) = GetLastItem<IDataProcessingSetting, TSetting>(settings);

        return error == null;
    }

    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetSingleSettingValue<TSetting, TValue>(IReadOnlyList<IDataProcessingSetting> settings, Func<TSetting, TValue> settingToValue, Predicate<TValue> valueValidator, out TValue value, out TSetting setting, out ILocalizationData error)
        where TSetting : IDataProcessingSetting
    {
        (setting, value, error) = GetSingleItemValue<IDataProcessingSetting, TSetting, TValue>(settings, settingToValue, valueValidator);

        return error == null;
    }

    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetLastSettingValue<TSetting, TValue>(IReadOnlyList<IDataProcessingSetting> settings, Func<TSetting, TValue> settingToValue, Predicate<TValue> valueValidator, out TValue value, out TSetting setting, out ILocalizationData error)
        where TSetting : IDataProcessingSetting
    {
        (setting, value, error) = GetLastItemValue<IDataProcessingSetting, TSetting, TValue>(settings, settingToValue, valueValidator);

        return error == null;
    }

    /// <summary>
    /// Works the same way over parts; GetLastPart and the value variants below mirror the setting
    /// helpers.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetSinglePart<TPart>(IReadOnlyList<IDataProcessingPart> parts, out TPart part, out ILocalizationData error)
        where TPart : IDataProcessingPart
    {
        (part, error) = GetSingleItem<IDataProcessingPart, TPart>(parts);

        return error == null;
    }

    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetLastPart<TPart>(IReadOnlyList<IDataProcessingPart> parts, out TPart part, out ILocalizationData error)
        where TPart : IDataProcessingPart
    {
        (part, error) = GetLastItem<IDataProcessingPart, TPart>(parts);

        return error == null;
    }

    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetSinglePartValue<TPart, TValue>(IReadOnlyList<IDataProcessingPart> parts, Func<TPart, TValue> partToValue, Predicate<TValue> valueValidator, out TValue value, out TPart part, out ILocalizationData error)
        where TPart : IDataProcessingPart
    {
        (part, value, error) = GetSingleItemValue<IDataProcessingPart, TPart, TValue>(parts, partToValue, valueValidator);

        return error == null;
    }

    [ExcludeFromCodeCoverage(Justification = "Has no functionality")]
    protected static bool GetLastPartValue<TPart, TValue>(IReadOnlyList<IDataProcessingPart> parts, Func<TPart, TValue> partToValue, Predicate<TValue> valueValidator, out TValue value, out TPart part, out ILocalizationData error)
        where TPart : IDataProcessingPart
    {
        (part, value, error) = GetLastItemValue<IDataProcessingPart, TPart, TValue>(parts, partToValue, valueValidator);

        return error == null;
    }

    private static (TItem item, ILocalizationData error) GetSingleItem<TBaseItem, TItem>(IReadOnlyList<TBaseItem> items)
        where TItem : TBaseItem
    {
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items));
        }

        // OfType skips nulls and keeps items of derived types. For items [A, B, A] and type A this
        // collects two items, so the single lookup fails while the last lookup returns the third
        // item.
        var collectedItems = items.OfType<TItem>().ToList();

        if (collectedItems.Count == 0)
        {
            // The type is given lazily, so it is only resolved when the message is formatted.
            return (default, new StringLocalizationData("Missing {0}", () => typeof(TItem)));
        }

        if (collectedItems.Count > 1)
        {
            return (default, new StringLocalizationData("More then one {0}", () => typeof(TItem)));
        }

        return (collectedItems[0], null);
    }

    private static (TItem item, ILocalizationData error) GetLastItem<TBaseItem, TItem>(IReadOnlyList<TBaseItem> items)
        where TItem : TBaseItem
    {
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items));
        }

        var collectedItems = items.OfType<TItem>().ToList();

        if (collectedItems.Count == 0)
        {
            return (default, new StringLocalizationData("Missing {0}", () => typeof(TItem)));
        }

        // Index from end picks the final match, so later settings override earlier ones of the
        // same type.
        return (collectedItems[^1], null);
    }

    private static (TItem item, TValue value, ILocalizationData error) GetSingleItemValue<TBaseItem, TItem, TValue>(IReadOnlyList<TBaseItem> items, Func<TItem, TValue> itemToValue, Predicate<TValue> valueValidator)
        where TItem : TBaseItem
    {
        // The lookup runs before the delegate checks, so a missing or duplicated item returns its
        // error even when both delegates are null.
        var (item, error) = GetSingleItem<TBaseItem, TItem>(items);

        if (error != null)
        {
            return (item, default, error);
        }

        if (itemToValue == null)
        {
            throw new ArgumentNullException(nameof(itemToValue));
        }

        if (valueValidator == null)
        {
            throw new ArgumentNullException(nameof(valueValidator));
        }

        var value = itemToValue(item);

        // On a failed check the item and the rejected value are still returned beside the error,
        // so callers can report what was wrong.
        if (!valueValidator(value))
        {
            error = new StringLocalizationData("Required value of {0} is not valid", () => typeof(TItem));

            return (item, value, error);
        }

        return (item, value, null);
    }

    private static (TItem item, TValue value, ILocalizationData error) GetLastItemValue<TBaseItem, TItem, TValue>(IReadOnlyList<TBaseItem> items, Func<TItem, TValue> itemToValue, Predicate<TValue> valueValidator)
        where TItem : TBaseItem
    {
        // Same flow as GetSingleItemValue, but with the last match, so duplicates are allowed and
        // only the final one is converted and checked.
        var (item, error) = GetLastItem<TBaseItem, TItem>(items);

        if (error != null)
        {
            return (item, default, error);
        }

        if (itemToValue == null)
        {
            throw new ArgumentNullException(nameof(itemToValue));
        }

        if (valueValidator == null)
        {
            throw new ArgumentNullException(nameof(valueValidator));
        }

        var value = itemToValue(item);

        if (!valueValidator(value))
        {
            error = new StringLocalizationData("Required value of {0} is not valid", () => typeof(TItem));

            return (item, value, error);
        }

        return (item, value, null);
    }
}
