/*
 * Wraps a typed data object so it can be shown through property-change events. IModel.SetData
 * stores new data and compares it with the previous data using a comparer from the supplied
 * factory. It then runs the virtual OnDataChanged hook, so subclasses can update derived state
 * first. Finally it raises PropertyChanged once for each registered target whose source property
 * chain matches a reported difference. Property chains are dotted strings built from lambda
 * expressions. Lock/unlock defers events and replays them without duplicates, and UpdateModelList
 * keeps a list of child models aligned with a data list.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Data;

internal abstract class BaseModel<TData> : NotifyPropertyChanged, IModel
    where TData : class, IData
{
    /// <summary>
    /// Each entry links a source chain to the property name to raise; the Guid lets the entry be
    /// removed later.
    /// </summary>
    private readonly List<(Guid id, string sourcePropertyChain, string targetPropertyName, bool childChangeCausesParentChange)> _RegisteredNotification = [];

    /// <summary>
    /// Property names collected while locked; a concurrent bag lets OnPropertyChanged add names
    /// from any thread.
    /// </summary>
    private readonly ConcurrentBag<string> _ChangedPropertyNames = [];

    private IDataComparerFactory _DataComparerFactory;

    /// <summary>
    /// A plain flag rather than a counter, so one unlock ends any number of preceding lock calls.
    /// </summary>
    private bool _IsLocked;

    [ExcludeFromCodeCoverage]
    protected TData Data
    {
        get;
        private set;
    }


    [ExcludeFromCodeCoverage]
    IData IModel.Data => Data;

    [ExcludeFromCodeCoverage]
    IDataComparerFactory IModel.DataComparerFactory => _DataComparerFactory;

    protected IDataComparerFactory DataComparerFactory => _DataComparerFactory;

    public virtual void LockUpdatePropertyChanged()
    {
        _IsLocked = true;
    }

    public virtual void UnlockUpdatePropertyChanged()
    {
        // The snapshot as a hash set drops duplicates, so a property changed ten times while
        // locked raises one event; the replay order is not the order of the changes.
        var changedPropertyNames = _ChangedPropertyNames.ToHashSet();
        _ChangedPropertyNames.Clear();
        _IsLocked = false;
        foreach (var propertyName in changedPropertyNames)
        {
            // Calls the base class directly, because the override would queue the name again if a
            // lock were taken meanwhile.
            base.OnPropertyChanged(propertyName);
        }
    }

    protected static void LockUpdatePropertyChanged(IEnumerable<IModel> models)
    {
        if (models is null)
        {
            return;
        }

        // Null entries in the sequence are skipped rather than throwing.
        foreach (var model in models)
        {
            model?.LockUpdatePropertyChanged();
        }
    }

    protected static void UnlockUpdatePropertyChanged(IEnumerable<IModel> models)
    {
        if (models is null)
        {
            return;
        }

        foreach (var model in models)
        {
            model?.UnlockUpdatePropertyChanged();
        }
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        if (_IsLocked)
        {
            // Deferred until UnlockUpdatePropertyChanged replays it.
            _ChangedPropertyNames.Add(propertyName);
        }
        else
        {
            base.OnPropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// Register a notification on <see cref="OnPropertyChanged"/>.
    /// </summary>
    /// <param name="sourcePropertyChain">The source property chain, see <see cref="GetPropertyChain"/>.</param>
    /// <param name="targetPropertyName">The target property chain.</param>
    /// <param name="childChangeCausesParentChange">Change of a child property or item causes the parent property change.</param>
    protected Guid RegisterNotification(string sourcePropertyChain, string targetPropertyName, bool childChangeCausesParentChange = false)
    {
        var id = Guid.NewGuid();
        // The same pair of chain and target may be registered more than once; each registration
        // gets its own id and can raise its target independently.
        _RegisteredNotification.Add((id, sourcePropertyChain, targetPropertyName, childChangeCausesParentChange));
        return id;
    }

    protected bool UnregisterNotification(Guid id)
    {
        var registrations = _RegisteredNotification.Where(tuple => tuple.id == id).ToList();
        // Zero matches reports false and one match is removed; more than one would mean a repeated
        // Guid, which is treated as an error.
        switch (registrations.Count)
        {
            case 0:
                return false;
            case 1:
                return _RegisteredNotification.Remove(registrations[0]);
            default:
                throw new Exception("More then one registered notification with the same ID");
        }
    }

    /// <summary>
    /// Callback on data provided to the model changed.
    /// </summary>
    /// <param name="changes">List of changes.</param>
    protected virtual void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
    }

    protected static string GetPropertyChain(Expression<Func<TData, bool>> sourcePropertyExpression)
    {
        return GetPropertyChainInt(sourcePropertyExpression);
    }

    protected static string GetPropertyChain(Expression<Func<TData, int>> sourcePropertyExpression)
    {
        return GetPropertyChainInt(sourcePropertyExpression);
    }

    protected static string GetPropertyChain(Expression<Func<TData, uint>> sourcePropertyExpression)
    {
        return GetPropertyChainInt(sourcePropertyExpression);
    }

    protected static string GetPropertyChain(Expression<Func<TData, double>> sourcePropertyExpression)
    {
        return GetPropertyChainInt(sourcePropertyExpression);
    }

    protected static string GetPropertyChain(Expression<Func<TData, object>> sourcePropertyExpression)
    {
        return GetPropertyChainInt(sourcePropertyExpression);
    }

    /// <summary>
    /// Decides whether a registered chain is affected by any change. A change at or above the
    /// registered path always matches, for example a change on "File" for the chain "File.Name". A
    /// change on an indexed item such as "Files[2]" also matches "Files". With
    /// childChangeCausesParentChange, a change below the path matches too, for example
    /// "Files.Files[1].Name" for the chain "Files.Files". A null or empty change chain matches
    /// every registration, and null changes return false.
    /// </summary>
    protected static bool CheckChain(IReadOnlyList<IDataDifferenceChain> changes, string propertyChain, bool childChangeCausesParentChange = false)
    {
        if (!childChangeCausesParentChange)
        {
            return changes?.Any(chain => propertyChain?.StartsWith(chain?.PropertiesChain ?? string.Empty, StringComparison.InvariantCulture) == true || propertyChain?.StartsWith(RemoveIndexerFromChain(chain?.PropertiesChain ?? string.Empty), StringComparison.InvariantCulture) == true) == true;
        }

        return changes?.Any(chain => propertyChain?.StartsWith(chain?.PropertiesChain ?? string.Empty, StringComparison.InvariantCulture) == true || chain?.PropertiesChain?.StartsWith(propertyChain ?? string.Empty, StringComparison.InvariantCulture) == true) == true;
    }

    protected static IReadOnlyDictionary<SuiteCulture, string> GetCultureDictionary(IDictionary<string, string> stringDictionary, string fallbackValue, ILogger logger)
    {
        // Falls back from en to de to fallbackValue, logging an error at each missing step; a null
        // dictionary gives two errors and the fallback.
        if (stringDictionary?.TryGetValue(SuiteCulture.en.ToString(), out var defaultValue) != true)
        {
            logger?.LogError("DisplayName dictionary does not contain primary default language entry");
            if (stringDictionary?.TryGetValue(SuiteCulture.de.ToString(), out defaultValue) != true)
            {
                logger?.LogError("DisplayName dictionary does not contain secondary default language entry");
                defaultValue = fallbackValue;
            }
        }

        // Every SuiteCulture value gets an entry. For example, {de: "Hallo"} yields en → "Hallo"
        // and de → "Hallo".
        return Enum.GetValues<SuiteCulture>().ToDictionary(culture => culture, culture => stringDictionary?.TryGetValue(culture.ToString(), out var value) == true ? value : defaultValue);
    }

    protected static string GetLocalizedStringFromDict(SuiteCulture culture, IDictionary<string, string> localizeDictionary, string fallbackValue, ILogger logger)
    {
        // Builds the full culture dictionary on each call, so the missing-entry errors are logged
        // on every lookup.
        return GetCultureDictionary(localizeDictionary, fallbackValue, logger)[culture];
    }

    protected static void UpdateModelList<TModelItem, TDataItem>(IThreadSafeObservableCollection<TModelItem> modelList, IReadOnlyList<TDataItem> dataList, Func<TModelItem> newModelProvider, Func<TDataItem, IData> modelDataProvider, IDataComparerFactory dataComparerFactory, Func<TModelItem, TDataItem, bool> modelDataMapper)
        where TDataItem : IData
        where TModelItem : INotifyPropertyChanged
    {
        ArgumentNullException.ThrowIfNull(modelList);
        // The collection update is locked around the sync, so observers see the whole change at
        // once rather than each insert or removal.
        modelList.LockUpdate();
        UpdateModelList(modelList: (IList<TModelItem>)modelList, dataList: dataList, newModelProvider: newModelProvider, modelDataProvider: modelDataProvider, dataComparerFactory: dataComparerFactory, modelDataMapper: modelDataMapper);
        modelList.UnlockUpdate();
    }

    protected static void UpdateModelList<TModelItem, TDataItem>(IList<TModelItem> modelList, IReadOnlyList<TDataItem> dataList, Func<TModelItem> newModelProvider, Func<TDataItem, IData> modelDataProvider, IDataComparerFactory dataComparerFactory, Func<TModelItem, TDataItem, bool> modelDataMapper)
        where TDataItem : IData
        where TModelItem : INotifyPropertyChanged
    {
        ArgumentNullException.ThrowIfNull(modelList);
        dataList ??= [];
        ArgumentNullException.ThrowIfNull(newModelProvider);
        ArgumentNullException.ThrowIfNull(modelDataProvider);
        ArgumentNullException.ThrowIfNull(dataComparerFactory);
        ArgumentNullException.ThrowIfNull(modelDataMapper);
        var index = 0;
        // Each data item is paired with the first existing model the mapper accepts, or a new
        // model if none matches. The list then becomes this sequence by the walk below.
        var newModels = dataList.Select(data => modelList.FirstOrDefault(model => modelDataMapper.Invoke(model, data)) ?? newModelProvider()).ToList();
        // A position-by-position walk. For example, models [A, B, C] with data matching only A
        // gives newModels [A]. A is kept, then B and C are removed at index 1 in turn. Removal
        // does not advance the index because the next item shifts into place.
        while (index < modelList.Count || index < newModels.Count)
        {
            var oldModel = index >= modelList.Count ? default : modelList[index];
            var newModel = index >= newModels.Count ? default : newModels[index];
            if (ReferenceEquals(oldModel, newModel))
            {
                index++;
            }
            else if (newModel is null)
            {
                modelList.RemoveAt(index);
            }
            else if (oldModel is null)
            {
                modelList.Add(newModel);
                index++;
            }
            else
            {
                // note: replacing is usually not good, but in this case, we expect that only one of them is in the list
                modelList[index] = newModel;
                index++;
            }
        }

        // After the walk the model list has exactly one entry per data item, so dataList[index]
        // lines up with each model. Every item must implement IModel, or the cast throws
        // InvalidCastException.
        for (index = 0; index < modelList.Count; index++)
        {
            ((IModel)modelList[index]).SetData(modelDataProvider(dataList[index]), dataComparerFactory);
        }
    }

    /// <summary>
    /// Turns a lambda into a chain by rendering its body as text and stripping the parameter. For
    /// example, x =&gt; x.File.Name gives "x.File.Name", which becomes "File.Name". Indexer calls
    /// such as "x.Files.get_Item(0)" are rewritten to "x.Files[0]", with the dot before get_Item
    /// dropped.
    /// </summary>
    private static string GetPropertyChainInt(LambdaExpression sourcePropertyExpression)
    {
        ArgumentNullException.ThrowIfNull(sourcePropertyExpression);
        var expression = sourcePropertyExpression.Body.ToString();
        var parameter = sourcePropertyExpression.Parameters.Single().Name;
        int startIndex;
        int endIndex;
        // The loop stops once no "get_Item(" remains. An index argument that itself contains
        // parentheses leaves a parenthesis behind and is rejected below.
        while ((startIndex = expression.IndexOf("get_Item(", StringComparison.InvariantCulture)) >= 0 && (endIndex = expression.IndexOf(')', startIndex)) > startIndex)
        {
            expression = $"{expression[..(startIndex - 1)]}[{expression[(startIndex + "get_Item(".Length)..endIndex]}]{expression[(endIndex + 1)..]}";
        }

        // Method calls, and boxing conversions that render as Convert(...), leave parentheses in
        // the text and are rejected. This is why GetPropertyChain has separate overloads for bool,
        // int, uint and double. The body must also start with the parameter name and a dot,
        // followed by at least one character.
        if (string.IsNullOrWhiteSpace(expression) || string.IsNullOrWhiteSpace(parameter) || expression.Length < parameter.Length + 2 || !expression.StartsWith(parameter + ".", StringComparison.InvariantCulture) || expression.Contains('(', StringComparison.InvariantCulture) || expression.Contains(')', StringComparison.InvariantCulture))
        {
            throw new ArgumentException("Wrong type of expression", nameof(sourcePropertyExpression));
        }

        return expression[(parameter.Length + 1)..];
    }

    void IModel.SetData(IData data, IDataComparerFactory dataComparerFactory)
    {
        // The previous data is captured before the assignment, so the comparer can diff old
        // against new; on the first call it is null.
        var previousData = Data;
        if (data is not TData typedData)
        {
            // The type is checked before any state changes, so a rejected call leaves the model as
            // it was.
            throw new ArgumentException("The type of the data object differs from the required by the model", nameof(data));
        }

        Data = typedData;
        _DataComparerFactory = dataComparerFactory ?? throw new ArgumentNullException(nameof(dataComparerFactory));
        OnDataChangedInt(_DataComparerFactory.CreateDataComparer<IData>(data).Compare(data, previousData));
    }

    private void OnDataChangedInt(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        OnDataChanged(changes);
        // Targets are collected into a hash set, so several matching registrations with the same
        // target raise one event. Because OnDataChanged runs first, derived values are already
        // updated when listeners react.
        foreach (var value in _RegisteredNotification.Where(tuple => CheckChain(changes, tuple.sourcePropertyChain ?? string.Empty, tuple.childChangeCausesParentChange)).Select(tuple => tuple.targetPropertyName).ToHashSet())
        {
            OnPropertyChanged(value);
        }
    }

    internal static string RemoveIndexerFromChain(string chain)
    {
        // Strips a single trailing index only. For example, "Files[2]" becomes "Files", while
        // "Files[2].Name" and "A[1].B[2]" are returned unchanged.
        return chain.Count(c => c == '[' || c == ']') != 2 || chain.LastIndexOf(']') != chain.Length - 1 ? chain : chain[..chain.LastIndexOf('[')];
    }
}
