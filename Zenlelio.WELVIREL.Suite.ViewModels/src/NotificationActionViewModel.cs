/*
 * Wraps a NotificationAction as a bindable command. Executing runs the action's command with the
 * component model service as parameter, and then closes the notification center popup if the
 * action asks for it. CanExecute mirrors the inner command with the same parameter. The inner
 * command's CanExecuteChanged is forwarded, so the UI re-queries whenever the inner state changes.
 */
using System;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    public class NotificationActionViewModel : UIViewModel, INotificationActionUiContract
    {
        #region Fields

        private readonly Common.Services.NotificationAction _NotificationAction;
        private readonly INotificationCenterStepUiContract _NotificationCenter;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly DelegateCommand _Command;

        #endregion Fields

        #region Constructor

        public NotificationActionViewModel(
            Common.Services.NotificationAction notificationAction,
            INotificationCenterStepUiContract notificationCenter,
            ISimpleComponentModelServiceContract simpleComponentModelService)
        {
            // All three arguments are required. A null throws ArgumentNullException before any
            // field is used.
            _NotificationAction = notificationAction ?? throw new ArgumentNullException(nameof(notificationAction));
            _NotificationCenter = notificationCenter ?? throw new ArgumentNullException(nameof(notificationCenter));
            _SimpleComponentModelService = simpleComponentModelService ?? throw new ArgumentNullException(nameof(simpleComponentModelService));

            _Command = new DelegateCommand(OnExecute, OnCanExecute);
            if (notificationAction.Command != null)
            {
                // Forwarded only when an inner command exists. Without one, CanExecute stays
                // false.
                notificationAction.Command.CanExecuteChanged += (_, _) => _Command.RaiseCanExecuteChanged();
            }
        }

        #endregion Constructor

        #region Methods

        private bool OnCanExecute()
        {
            // A null inner command yields null, and null == true is false, so the action is
            // disabled.
            return _NotificationAction.Command?.CanExecute(_SimpleComponentModelService) == true;
        }

        private void OnExecute()
        {
            _NotificationAction.Command?.Execute(_SimpleComponentModelService);
            // The popup closes only after the inner command has run, and only when the action's
            // flag is set.
            if (_NotificationAction.CloseNotificationCenter)
            {
                _NotificationCenter.IsPopupOpen = false;
            }
        }

        #endregion Methods

        #region Properties

        public bool IsExternalAction => _NotificationAction.IsExternalAction;
        public ILocalizationData Instruction => _NotificationAction.Instruction;
        /// <summary>
        /// Exposes the wrapper, not the inner command, so the view never passes its own parameter
        /// to the inner command.
        /// </summary>
        public System.Windows.Input.ICommand Command => _Command;
        #endregion Properties
    }
}
