/*
 * Plain notification without context, reason or actions; its constructor runs the key extraction
 * only so that malformed resource keys throw, and discards the extracted values.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

[ExcludeFromCodeCoverage(Justification = "Add unit tests when validation will be activated")]
public sealed class NotificationData : BaseNotificationData
{
    #region Constructors

    public NotificationData(NotificationType type,
                            ISerializableLocalizationData caption,
                            ISerializableLocalizationData instruction,
                            bool isSystem = false)
        : base(type, caption, instruction, isSystem)
    {
        // Validate values
        this.ValidateLocalizationProperties();
    }

    #endregion
}
