/*
 * Lets tests read and write registry values in memory. Create makes one proxy for the service
 * contract and one per hive key; each proxy is its own instance with its own store, and the
 * service proxy only hands out the two keys. Invoke routes every call by method name.
 */
using System.Reflection;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Suite.Tests.Common;

/// <summary>
/// In-memory registry behind the registry contract. Like the Windows registry, it keeps int,
/// string and byte[] values as they are and stores other values as their text.
/// </summary>
public class InMemoryRegistry : DispatchProxy
{
    /// <summary>
    /// Entries are keyed as "subkey\valueName" and compared without case, so "Settings\Port" and
    /// "SETTINGS\port" are one entry.
    /// </summary>
    private Dictionary<string, object> _Values = new(StringComparer.OrdinalIgnoreCase);
    private IRegistryKey _CurrentUser;
    private IRegistryKey _LocalMachine;
    private string _Name;

    public static IRegistryServiceContract Create()
    {
        var service = Create<IRegistryServiceContract, InMemoryRegistry>();
        // The cast works because the generated proxy class derives from InMemoryRegistry, so the
        // key fields can be set on the returned object.
        var state = (InMemoryRegistry)(object)service;
        state._CurrentUser = Key("HKEY_CURRENT_USER");
        state._LocalMachine = Key("HKEY_LOCAL_MACHINE");
        return service;
    }

    private static IRegistryKey Key(string name)
    {
        var key = Create<IRegistryKey, InMemoryRegistry>();
        ((InMemoryRegistry)(object)key)._Name = name;
        return key;
    }

    /// <summary>
    /// A GetValue miss returns the caller's default, the third argument. Any member not listed
    /// throws, so a test that reaches one fails at once.
    /// </summary>
    protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
    {
        "get_CurrentUser" => _CurrentUser,
        "get_LocalMachine" => _LocalMachine,
        "get_Name" => _Name,
        "SetValue" when args.Length == 3 => Set(args[0] + "\\" + args[1], args[2]),
        "GetValue" when args.Length == 3 => _Values.TryGetValue(args[0] + "\\" + args[1], out var value) ? value : args[2],
        "Dispose" => null,
        _ => throw new NotSupportedException(method.Name),
    };

    private object Set(string path, object value)
    {
        // A bool true is stored as "True" and an enum as its member name, while 5 stays an int.
        _Values[path] = value is int or string or byte[] ? value : value.ToString();
        return null;
    }
}
