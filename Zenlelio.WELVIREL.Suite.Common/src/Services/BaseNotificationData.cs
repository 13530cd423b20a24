/*
 * Holds the common data of a notification (type, caption, instruction, system flag) and can pull a
 * context and a reason out of resource-backed localization keys. Each key is split on underscores,
 * and its second and third segments are taken as context and reason. Caption and Instruction are
 * each checked only when they implement IResourcesLocalizationData, and the instruction's values
 * take precedence over the caption's. Derived classes call the extraction from their constructors,
 * after this constructor has set both properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

[ExcludeFromCodeCoverage(Justification = "Add unit tests when validation will be activated")]
public abstract class BaseNotificationData
{
    private const char _NOTIFICATION_LOCALIZATION_KEY_SEPARATOR = '_';

    private const int _NOTIFICATION_KEY_CONTEXT_INDEX = 1;
    private const int _NOTIFICATION_KEY_REASON_INDEX = 2;

    #region Constructor

    protected BaseNotificationData(NotificationType type,
                                   ISerializableLocalizationData caption,
                                   ISerializableLocalizationData instruction,
                                   bool isSystem)
    {
        Type = type;
        Caption = caption;
        Instruction = instruction;
        IsSystem = isSystem;
    }

    #endregion

    #region Protected methods


    /// <summary>
    /// Returns nulls for any part whose localization is not resource-backed, so with neither
    /// resource-backed both values are null.
    /// </summary>
    protected (string CaptionContext, string CaptionReason) ValidateLocalizationProperties()
    {
        var captionLocalization = Caption as IResourcesLocalizationData;

        var captionLocalizationTuple = captionLocalization is not null
            ? ValidateLocalizationKey(captionLocalization.TextFormatKeyStr, nameof(Caption))
            : (CaptionContext: null, CaptionReason: null);

        var instructionLocalization = Instruction as IResourcesLocalizationData;

        var instructionLocalizationTuple = instructionLocalization is not null
            ? ValidateLocalizationKey(instructionLocalization.TextFormatKeyStr, nameof(Instruction))
            : (CaptionContext: null, CaptionReason: null);

        // Each element is chosen separately: the instruction's string wins whenever it is
        // non-null, which holds for every resource-backed instruction because Split never yields
        // null segments.
        return (instructionLocalizationTuple.CaptionContext ?? captionLocalizationTuple.CaptionContext, instructionLocalizationTuple.CaptionReason ?? captionLocalizationTuple.CaptionReason);
    }

    protected static (string CaptionContext, string CaptionReason) ValidateLocalizationKey(string key, string propertyName)
    {
        // For example, "Msg_Update_Failed" yields context "Update" and reason "Failed", and
        // further segments are ignored. A key with fewer than three segments makes the indexing
        // throw IndexOutOfRangeException, and a null key throws before splitting.
        var parts = key.Split(_NOTIFICATION_LOCALIZATION_KEY_SEPARATOR);

        var context = parts[_NOTIFICATION_KEY_CONTEXT_INDEX];
        var reason = parts[_NOTIFICATION_KEY_REASON_INDEX];

        return (context, reason);
    }

    #endregion

    #region Properties

    public NotificationType Type { get; }

    public ISerializableLocalizationData Caption { get; }

    public ISerializableLocalizationData Instruction { get; }

    public bool IsSystem { get; }

    #endregion
}
