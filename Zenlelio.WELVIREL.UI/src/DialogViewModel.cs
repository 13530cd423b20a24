using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    ///     Plain dialog view model, that doesn't use MVVM pattern to host the UI model.
    /// </summary>
    public abstract class DialogViewModel : UIViewModel,
                                            IDialogButtonViewModel, 
                                            IDialogAutomationViewModel, 
                                            IDialogViewModel
    {
        /// <summary>
        /// The hooks start as null until the dialog host sets them through the explicit
        /// IDialogViewModel setters. Until then Show and Activate return false, and Hide and Close
        /// do nothing.
        /// </summary>
        private Action _Show;

        private Action _Hide;

        private Func<bool> _Activate;

        private Action _Close;

        private bool _IsDimmed;

        /// <summary>
        /// Makes the dialog instance visible and returns a value indicating whether the operation 
        /// is successful.
        /// </summary>
        /// <returns>
        /// This method always returns a value, true, if a the dialog instance has been shown or
        /// false, if the instance has been shown modally and the dialog timeout has been passed.
        /// </returns>
        public bool Show()
        {
            // False means no view is attached yet. The dialog was not shown.
            if (_Show == null) return false;

            _Show();
            return true;
        }

        /// <summary>
        /// Hides the dialog instance.
        /// </summary>
        public void Hide() => _Hide?.Invoke();

        /// <summary>
        /// Activates the dialog instance, which means activating the window and setting 
        /// the keyboard focus to it.
        /// </summary>
        /// <returns>
        /// True if the activation was successful or False if the operation has failed.
        /// </returns>
        public bool Activate() => _Activate != null && _Activate();

        /// <summary>
        /// Closes the dialog instance.
        /// </summary>
        public void Close() => _Close?.Invoke();

        /// <summary>
        /// Gets invoked after dialog view has been activated.
        /// </summary>
        protected virtual void OnActivated() { }

        /// <summary>
        /// Gets invoked after dialog view has been deactivated.
        /// </summary>
        protected virtual void OnDeactivated() { }

        /// <summary>
        /// Gets invoked when the dialog view has been closed.
        /// </summary>
        protected virtual void OnClosed() { }

        /// <summary>
        /// Gets invoked when the dialog view is about to close.
        /// </summary>
        /// <returns>
        /// True is returned when the dialog view should close, false otherwise.
        /// </returns>
        protected virtual bool OnClosing() => true;

        /// <summary>
        /// The explicit implementations let the host raise the lifecycle hooks while keeping the
        /// overrides protected.
        /// </summary>
        void IDialogViewModel.OnActivated() => OnActivated();

        void IDialogViewModel.OnDeactivated() => OnDeactivated();

        void IDialogViewModel.OnClosed() => OnClosed();

        /// <summary>
        /// Returning false from OnClosing asks the host to keep the dialog open.
        /// </summary>
        bool IDialogViewModel.OnClosing() => OnClosing();

        /// <inheritdoc/>
        [CanBeNull]
        public virtual Enum CaptionIcon => null;

        /// <summary>
        /// Gets the caption for this view model.
        /// </summary>
        [CanBeNull]
        public virtual string Caption => null;

        /// <summary>
        /// Gets the automation id for this view model.
        /// </summary>
        [CanBeNull]
        public virtual string AutomationId => null;

        /// <summary>
        /// Gets a value indicationwhether the dialog can be moved by drag gestures on the dialog 
        /// window client area.
        /// </summary>
        public virtual bool IsDragMoveAllowed => false;

        /// <summary>
        /// Gets the list of buttons which should be visible on the footer of the dialog window.
        /// </summary>
        [CanBeNull]
        public virtual IList<IUIDialogButton> Buttons => null;

        /// <summary>
        /// Gets the list of toolbar items, which should be visible on the titlebar of the dialog 
        /// window.
        /// </summary>
        [CanBeNull]
        public virtual IEnumerable<IUIToolBarItem> ToolBarItems => null;

        /// <summary>
        /// Gets or sets a value indicating whether the dialog should be dimmed, that is
        /// obfuscated by a visible overlay.
        /// </summary>
        public virtual bool IsDimmed
        {
            get => _IsDimmed;
            // SetProperty handles change notification, so use this setter rather than the field to
            // keep bindings up to date.
            protected set => SetProperty(ref _IsDimmed, value);
        }

        /// <summary>
        /// Gets a value indicating whether the dialog should make the main window active on close.
        /// </summary>
        /// <remarks>
        /// If multiple UIDialogViewModel instances exist with this set to true, it is undefined 
        /// which one will be active after all are closed.
        /// </remarks>
        public virtual bool ActivateMainWindowOnClose => false;

        /// <summary>
        /// Gets or sets a method which shows the responsible dialog needs to be set.
        /// </summary>
        Action IDialogViewModel.Show
        {
            // These are write-only, so only the host can attach behavior. Setting a hook again
            // replaces the earlier one, and null detaches it.
            set => _Show = value;
        }

        /// <summary>
        /// Gets or sets a method which hides the responsible dialog which needs to be set.
        /// </summary>
        Action IDialogViewModel.Hide
        {
            set => _Hide = value;
        }

        /// <summary>
        /// Gets or sets a method which activates the responsible dialog which needs to be set.
        /// </summary>
        Func<bool> IDialogViewModel.Activate
        {
            set => _Activate = value;
        }

        /// <summary>
        /// Gets or sets a method which closes the responsible dialog which needs to be set.
        /// </summary>
        Action IDialogViewModel.Close
        {
            set => _Close = value;
        }
    }

    /// <summary>
    ///     Generic dialog view model which uses MVVM pattern to host
    ///     the UI model.
    /// </summary>
    public abstract class DialogViewModel<TModel>
            : UIViewModel<TModel>, IDialogButtonViewModel, IDialogAutomationViewModel, IDialogViewModel
    {
        #region Fields
        /// <summary>
        /// This keeps the same hook contract as the non-generic DialogViewModel: every hook is null
        /// until the host sets it.
        /// </summary>
        private Action _Show;
        private Action _Hide;
        private Func<bool> _Activate;
        private Action _Close;
        private bool _IsDimmed;
        #endregion

        #region Methods
        /// <summary>
        /// Makes the dialog instance visible and returns a value indicating whether the operation 
        /// is successful.
        /// </summary>
        /// <returns>
        /// This method always returns a value, True, if a the dialog instance has been shown or
        /// False, if the instance has been shown modally and the dialog timeout has been passed.
        /// </returns>
        public bool Show()
        {
            // False means no view is attached yet.
            if (_Show == null) return false;

            _Show();
            return true;
        }

        /// <summary>
        /// Hides the dialog instance.
        /// </summary>
        public void Hide() => _Hide?.Invoke();

        /// <summary>
        /// Activates the dialog instance, which means activating the window and setting 
        /// the keyboard focus to it.
        /// </summary>
        /// <returns>
        /// True if the activation has been successful or False if the operation has failed.
        /// </returns>
        public bool Activate() => _Activate != null && _Activate();

        /// <summary>
        /// Closes the dialog instance.
        /// </summary>
        public void Close() => _Close?.Invoke();

        /// <summary>
        /// Gets invoked after dialog view has been activated.
        /// </summary>
        protected virtual void OnActivated() { }

        /// <summary>
        /// Gets invoked after dialog view has been deactivated.
        /// </summary>
        protected virtual void OnDeactivated() { }

        /// <summary>
        /// Gets invoked when the dialog view has been closed.
        /// </summary>
        protected virtual void OnClosed() { }

        /// <summary>
        /// Gets invoked when the dialog view is about to close.
        /// </summary>
        /// <returns>
        /// True is returned when the dialog view should close, false otherwise.
        /// </returns>
        protected virtual bool OnClosing() => true;

        /// <summary>
        /// These forward to the protected hooks so only the host can raise them.
        /// </summary>
        void IDialogViewModel.OnActivated() => OnActivated();

        void IDialogViewModel.OnDeactivated() => OnDeactivated();

        void IDialogViewModel.OnClosed() => OnClosed();

        bool IDialogViewModel.OnClosing() => OnClosing();
        #endregion

        #region Properties
        /// <inheritdoc/>
        [CanBeNull]
        public virtual Enum CaptionIcon => null;

        /// <summary>
        /// Gets the caption for this view model.
        /// </summary>
        [CanBeNull]
        public virtual string Caption => null;

        /// <summary>
        /// Gets the automation id for this view model.
        /// </summary>
        [CanBeNull]
        public virtual string AutomationId => null;

        /// <summary>
        /// Gets a value indicationwhether the dialog can be moved by drag gestures on the dialog 
        /// window client area.
        /// </summary>
        public virtual bool IsDragMoveAllowed => false;

        /// <summary>
        /// Gets the list of buttons which should be visible on the footer of the dialog window.
        /// </summary>
        [CanBeNull]
        public virtual IList<IUIDialogButton> Buttons => null;

        /// <summary>
        /// Gets the list of toolbar items, which should be visible on the titlebar of the dialog 
        /// window.
        /// </summary>
        [CanBeNull]
        public virtual IEnumerable<IUIToolBarItem> ToolBarItems => null;

        /// <summary>
        /// Gets or sets a value indicating whether the dialog should be dimmed, that is
        /// obfuscated by a visible overlay.
        /// </summary>
        public virtual bool IsDimmed
        {
            get => _IsDimmed;
            protected set => SetProperty(ref _IsDimmed, value);
        }

        /// <summary>
        /// Gets a value indicating whether the dialog should make the main window active on close.
        /// </summary>
        /// <remarks>
        /// If multiple UIDialogViewModel instances exist with this set to true, it is undefined 
        /// which one will be active after all are closed.
        /// </remarks>
        public virtual bool ActivateMainWindowOnClose => false;
        #endregion

        #region Explicit implementation
        /// <summary>
        /// Gets or sets a method which shows the responsible dialog needs to be set.
        /// </summary>
        Action IDialogViewModel.Show
        {
            // Write-only: only the host assigns these. A later set replaces the earlier hook.
            set => _Show = value;
        }

        /// <summary>
        /// Gets or sets a method which hides the responsible dialog which needs to be set.
        /// </summary>
        Action IDialogViewModel.Hide
        {
            set => _Hide = value;
        }

        /// <summary>
        /// Gets or sets a method which activates the responsible dialog which needs to be set.
        /// </summary>
        Func<bool> IDialogViewModel.Activate
        {
            set => _Activate = value;
        }

        /// <summary>
        /// Gets or sets a method which closes the responsible dialog which needs to be set.
        /// </summary>
        Action IDialogViewModel.Close
        {
            set => _Close = value;
        }
        #endregion

        #region Construction
        /// <summary>
        ///     Initializes a new instance of the DialogViewModel class.
        /// </summary>
        protected DialogViewModel(TModel model) : base(model) { } 
        #endregion
    }
}
