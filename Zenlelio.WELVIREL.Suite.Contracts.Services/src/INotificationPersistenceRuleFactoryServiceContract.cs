/*
 * Creates persistence rules for notifications: a perpetual rule, one tied to a system reboot, and
 * one tied to a security update for a software name, major version and target version.
 */
using System;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface INotificationPersistenceRuleFactoryServiceContract
    {
        NotificationPersistenceRule CreatePerpetualNotificationPersistentRule();

        NotificationPersistenceRule CreateSystemRebootedNotificationPersistenceRule();

        NotificationPersistenceRule CreateSecurityUpdatePersistenceRule(string softwareName, string majorVersion, Version targetVersion);
    }
}
