/*
 * Builds a notification that also carries a context, a reason, optional actions and an optional
 * persistence rule. The constructor first runs the hiding ValidateLocalizationProperties, which
 * turns the base class's key segments into enum values, falling back to Default when parsing
 * fails. Explicit context and reason arguments override the parsed values. Construction fails with
 * ArgumentException when more than one action is marked as system default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

[ExcludeFromCodeCoverage(Justification = "Add unit tests when validation will be activated")]
public sealed class ExtendedNotificationData : BaseNotificationData
{
    #region Constructors

    public ExtendedNotificationData(NotificationType type,
                                    ISerializableLocalizationData caption,
                                    ISerializableLocalizationData instruction,
                                    NotificationContext? context = null,
                                    NotificationReason? reason = null,
                                    IReadOnlyList<NotificationAction> actions = null,
                                    NotificationPersistenceRule persistenceRule = null,
                                    bool isSystem = false)
        : base(type, caption, instruction, isSystem)
    {
        // Resolves to the private hiding method below, not the base one, so the results are
        // already enums.
        var (captionContextStr, captionStatusStr) = ValidateLocalizationProperties();

        Context = context ?? captionContextStr;
        Reason = reason ?? captionStatusStr;

        // A null list, or null entries within it, count as no system default, so zero or one
        // flagged action passes.
        if (actions?.Count(action => action?.IsSystemDefault ?? false) > 1)
        {
            throw new ArgumentException("More than one system default action defined for extended notification.");
        }

        NotificationActions = actions;
        PersistenceRule = persistenceRule;
    }

    #endregion

    #region Private methods

    private new (NotificationContext Context, NotificationReason Status) ValidateLocalizationProperties()
    {
        var tuple = base.ValidateLocalizationProperties();
        var contextStr = tuple.CaptionContext;
        var statusStr = tuple.CaptionReason;

        // TryParse on a null string fails and yields Default; this overload is case-sensitive and
        // also accepts numeric strings such as "3", even when no member has that value.
        if (!Enum.TryParse(contextStr, out NotificationContext context))
        {
            context = NotificationContext.Default;
        }

        if (!Enum.TryParse(statusStr, out NotificationReason status))
        {
            status = NotificationReason.Default;
        }
        return (context, status);
    }

    #endregion

    #region Properties

    public NotificationContext Context { get; }

    public NotificationReason Reason { get; }

    public IReadOnlyList<NotificationAction> NotificationActions { get; }

    public NotificationPersistenceRule PersistenceRule { get; }

    #endregion

}
