/*
 * Runs the settings helpers over the in-memory registry. It writes proxy settings and reads them
 * back, reads defaults from an empty registry, and checks which hive and which stored value types
 * turn legacy file verification on.
 */
using Zenlelio.WELVIREL.Suite.Common.Services;
using Xunit;

namespace Suite.Tests.Common;

public class SettingsTests
{
    [Fact]
    public void ProxySettingsRoundTripThroughTheRegistryContract()
    {
        var registry = InMemoryRegistry.Create();
        // Sets every field the round trip compares; the values are only test data.
        var stored = new ProxySettings { Type = ProxyType.MANUAL_PROXY, Address = "proxy.local", Port = 3128, UseProxyAuthentication = true, ProxyUserName = "user" };

        SettingsServiceHelpers.SetProxySettings(registry, stored);
        var read = SettingsServiceHelpers.GetProxySettings(registry);

        Assert.Equal((stored.Type, stored.Address, stored.Port, stored.UseProxyAuthentication, stored.ProxyUserName),
                     (read.Type, read.Address, read.Port, read.UseProxyAuthentication, read.ProxyUserName));
        // The user name is read back raw from the current-user hive under the settings key, so it
        // is stored there as the plain string.
        Assert.Equal("user", registry.CurrentUser.GetValue(SettingsKeys.CurrentUser.SETTINGS_KEY, SettingsKeys.CurrentUser.SETTING_PROXY_USER_NAME, null));
    }

    [Fact]
    public void MissingSettingsGiveTheDefaults()
    {
        var read = SettingsServiceHelpers.GetProxySettings(InMemoryRegistry.Create());

        // An empty registry gives the default type and port, an empty address (not null) and
        // authentication off.
        Assert.Equal((SettingsServiceHelpers.DEFAULT_PROXY_TYPE, string.Empty, SettingsServiceHelpers.DEFAULT_PORT, false),
                     (read.Type, read.Address, read.Port, read.UseProxyAuthentication));
    }

    /// <summary>
    /// The int 1 and the string "1" both count as on, while 0 and an absent value do not.
    /// </summary>
    [Theory]
    [InlineData(1, true)]
    [InlineData("1", true)]
    [InlineData(0, false)]
    [InlineData(null, false)]
    public void LegacyFileVerificationIsOnOnlyForOneInTheMachineHive(object value, bool expected)
    {
        var registry = InMemoryRegistry.Create();
        if (value is not null)
        {
            registry.LocalMachine.SetValue(SettingsKeys.CurrentUser.SETTINGS_KEY, SettingsKeys.LocalMachine.SETTING_USE_LEGACY_FILE_VERIFICATION, value);
        }
        // The same value is set to 1 in the current-user hive, so a true result can only come from
        // the machine hive.
        registry.CurrentUser.SetValue(SettingsKeys.CurrentUser.SETTINGS_KEY, SettingsKeys.LocalMachine.SETTING_USE_LEGACY_FILE_VERIFICATION, 1);

        Assert.Equal(expected, SettingsServiceHelpers.GetUseLegacyFileVerification(registry));
    }
}
