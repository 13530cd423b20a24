/*
 * Implements the notification manager contract over the Windows toast APIs and is exported through
 * MEF. CreateToastNotification parses XML into a platform ToastNotification inside a private
 * wrapper, which re-raises the platform's Activated, Dismissed and Failed events as its own.
 * CreateToastNotifier builds a notifier for one application id that shows or hides those wrappers.
 * Remove and Clear work on the platform notification history. Callers should dispose each wrapper
 * so its handlers are detached from the platform notification.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

using Zenlelio.WELVIREL.Suite.Common.Services;

using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;

namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

[ExcludeFromCodeCoverage]
[SupportedOSPlatform("windows10.0.14393.0")]
[Export(typeof (IToastNotificationManagerServiceContract))]
internal class ToastNotificationManagerService : IToastNotificationManagerServiceContract
{
    public IToastNotifier CreateToastNotifier(string applicationId)
    {
        return new ToastNotifierWrapper(applicationId);
    }

    public IToastNotification CreateToastNotification(string id, string group, bool isSilent, string xmlContent)
    {
        return new ToastNotificationWrapper(id, group, isSilent, xmlContent);
    }

    public XmlDocument GetTemplateContent()
    {
        return ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText02);
    }

    public void Remove(string id, string group, string applicationId)
    {
        ToastNotificationManager.History.Remove(id, group, applicationId);
    }

    public void Clear(string applicationId)
    {
        ToastNotificationManager.History.Clear(applicationId);
    }

    [ExcludeFromCodeCoverage]
    private class ToastNotifierWrapper(string applicationId) : IToastNotifier
    {
        /// <summary>
        /// The platform notifier is created once, when the wrapper is constructed, and stays bound
        /// to that application id.
        /// </summary>
        private readonly ToastNotifier _ToastNotifier = ToastNotificationManager.CreateToastNotifier(applicationId);

        public void Show(IToastNotification notification)
        {
            // Only wrappers from CreateToastNotification hold a platform notification, so any
            // other IToastNotification implementation is ignored without an error.
            if (notification is ToastNotificationWrapper wrapper)
                _ToastNotifier.Show(wrapper.Notification);
        }

        public void Hide(IToastNotification notification)
        {
            if (notification is ToastNotificationWrapper wrapper)
                _ToastNotifier.Hide(wrapper.Notification);
        }
    }

    [ExcludeFromCodeCoverage]
    private class ToastNotificationWrapper : IToastNotification
    {
        public event Action<IToastNotification, string> Activated;
        public event Action<IToastNotification, ISystemNotificationServiceContract.NotificationDismissalReason> Dismissed;
        public event Action<IToastNotification, Exception> Failed;

        /// <summary>
        /// LoadXml throws on content that is not well-formed XML, so no notification is built and
        /// no handlers are attached.
        /// </summary>
        public ToastNotificationWrapper(string id, string group, bool isSilent, string content)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(content);

            // A null group is stored as an empty string, and the id becomes the platform Tag. A
            // silent notification goes to history without a popup.
            Notification = new (xmlDocument) { Tag = id, Group = group ?? string.Empty, SuppressPopup = isSilent };
            Notification.Activated += OnNotificationActivated;
            Notification.Dismissed += OnNotificationDismissed;
            Notification.Failed += OnNotificationFailed;
        }

        /// <summary>
        /// Only detaches the handlers and does not hide or remove the notification, so it should be
        /// called after Hide or Remove when those are needed.
        /// </summary>
        public void Dispose()
        {
            Notification.Activated -= OnNotificationActivated;
            Notification.Dismissed -= OnNotificationDismissed;
            Notification.Failed -= OnNotificationFailed;
        }

        private void OnNotificationActivated(ToastNotification sender, object args)
        {
            // The sender check ignores events from any other platform notification. If args is not
            // a ToastActivatedEventArgs, the forwarded argument string is null.
            if (Activated != null && Notification == sender && args != null)
            {
                var activatedEventArgs = args as ToastActivatedEventArgs;
                
                Activated(this, activatedEventArgs?.Arguments);
            }
        }

        private void OnNotificationDismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
            // The platform reason is translated first, so an unmapped reason throws here instead
            // of reaching subscribers.
            if (Dismissed != null && Notification == sender && args != null)
                Dismissed(this, ToastDismissalReasonToNotificationDismissalReason(args.Reason));
        }

        private void OnNotificationFailed(ToastNotification sender, ToastFailedEventArgs args)
        {
            // ErrorCode is already an Exception and is forwarded only when present.
            if (Failed != null && Notification == sender && args?.ErrorCode != null)
                Failed(this, args.ErrorCode);
        }

        /// <summary>
        /// Maps the three known platform reasons one to one, and any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static ISystemNotificationServiceContract.NotificationDismissalReason ToastDismissalReasonToNotificationDismissalReason(ToastDismissalReason reason)
        {
            return reason switch
            {
                ToastDismissalReason.UserCanceled => ISystemNotificationServiceContract.NotificationDismissalReason.UserCanceled,

                ToastDismissalReason.ApplicationHidden => ISystemNotificationServiceContract.NotificationDismissalReason.ApplicationHidden,

                ToastDismissalReason.TimedOut => ISystemNotificationServiceContract.NotificationDismissalReason.TimedOut,

                _ => throw new ArgumentOutOfRangeException(nameof(reason), reason, null),
            };
        }

        public ToastNotification Notification { get; }

        public string Id => Notification.Tag;

        public string Group => Notification.Group;

        /// <summary>
        /// Serializes the document as loaded, so the text may differ in formatting from the string
        /// passed to the constructor.
        /// </summary>
        public string XmlContent => Notification.Content.GetXml();

        public bool IsSilent => Notification.SuppressPopup;
    }
}
