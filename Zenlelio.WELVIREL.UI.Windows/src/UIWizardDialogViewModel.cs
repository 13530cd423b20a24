/*
 * Wraps an IUIWizard as a modal dialog. Once a wizard is set, ShowDialog hands this object to
 * DialogService.ShowCustomDialog. The caption, toolbar and dimming are read through from the
 * wizard, and the wizard's property changes are forwarded as changes of those properties. When the
 * wizard raises Closed, its Result becomes the window's DialogResult and the window is closed. A
 * close attempt from the window is passed to the wizard's OnClosing, which may refuse it. The
 * window reference arrives through IInverseWindowDependency.Window and must be set before the
 * wizard closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UIWizardDialogViewModel : UIViewModel<DialogService>, IDialogAutomationViewModel, IDialogViewModel, IInverseWindowDependency, IUIWizardDialog
    {
        #region Private Fields

        [AllowNull]
        private IUIWizard _Wizard;

        private bool _ActivateMainWindowOnClose;

        private string _AutomationId = "B9D02EA1-24C1-4B70-BF54-4A042B1A8C72";

        #endregion

        #region Construction and Destruction

        /// <summary>
        ///  Initializes a new instance of the <see cref="UIWizardDialogViewModel"/> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        public UIWizardDialogViewModel(DialogService dialogService) : base(dialogService)
        {
            ((IInverseWindowDependency)this).Window = null;
        }

        #endregion

        #region IDialog implementation

        /// <inheritdoc />
        public bool? ShowDialog()
        {
            // Without a wizard, no window is shown and the method returns null.
            if (Wizard != null)
            {
                return Model.ShowCustomDialog(this);
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Runs when the wizard raises Closed. It uses the attached window without a null check, so
        /// the window must be attached by then. WPF returns a modal window's DialogResult from its
        /// ShowDialog, which carries the wizard's Result back to the caller.
        /// </summary>
        private void OnWizardClosed()
        {
            var windowRef = ((IInverseWindowDependency)this).Window;

            windowRef.DialogResult = Wizard.Result;
            windowRef.Close();
        }

        internal bool IsAnimated { get; set; } = true;

        void IDialogViewModel.OnActivated()
        {
        }

        void IDialogViewModel.OnDeactivated()
        {
        }

        void IDialogViewModel.OnClosed()
        {
        }

        bool IDialogViewModel.OnClosing()
        {
            // Closing the window is allowed only if the wizard agrees, so a wizard must be set
            // whenever the window can close.
            return Wizard.OnClosing();
        }

        /// <summary>
        /// Maps the wizard's property names to this model's: Title to Caption, while ToolBarItems
        /// and IsDimmed map to themselves; any other name is ignored. The names are plain strings,
        /// so renaming a wizard property silently stops the forwarding.
        /// </summary>
        private void OnWizardPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Title":
                    OnPropertyChanged(() => Caption);
                    break;

                case "ToolBarItems":
                    OnPropertyChanged(() => ToolBarItems);
                    break;

                case "IsDimmed":
                    OnPropertyChanged(() => IsDimmed);
                    break;
            }
        }
        
        /// <inheritdoc />
        public IUIWizard Wizard
        {
            get
            {
                return _Wizard;
            }
            set
            {
                // The old wizard is captured before SetProperty overwrites the field so its
                // handlers can be removed; otherwise a replaced wizard could still close this
                // window and push its changes here. Assigning the same wizard again does nothing
                // because SetProperty reports no change.
                var currWizard = _Wizard;
                if (SetProperty(ref _Wizard, value))
                {
                    if (currWizard != null)
                    {
                        currWizard.Closed -= OnWizardClosed;
                        currWizard.PropertyChanged -= OnWizardPropertyChanged;
                    }

                    if (_Wizard != null)
                    {
                        _Wizard.Closed += OnWizardClosed;
                        _Wizard.PropertyChanged += OnWizardPropertyChanged;
                    }
                }
            }
        }
        
        #region IDialogAutomationViewModel implementation

        /// <inheritdoc />
        public string AutomationId
        {
            get
            {
                return _AutomationId;
            }
            set
            {
                SetProperty(ref _AutomationId, value);
            }
        }

        /// <inheritdoc />
        public bool ActivateMainWindowOnClose
        {
            get
            {
                return _ActivateMainWindowOnClose;
            }
            set
            {
                SetProperty(ref _ActivateMainWindowOnClose, value);
            }
        }

        #endregion
        
        /// <inheritdoc />
        public string Caption
        {
            get
            {
                // Null when no wizard or no title is set; otherwise the title's localized and
                // formatted text.
                return Wizard?.Title?.GetLocalizedAndFormatted();
            }
        }

        /// <inheritdoc />
        public IEnumerable<IUIToolBarItem> ToolBarItems
        {
            get
            {
                return Wizard?.ToolBarItems;
            }
        }

        /// <inheritdoc />
        public bool IsDimmed
        {
            get
            {
                // Not dimmed when no wizard is set.
                return _Wizard?.IsDimmed ?? false;
            }
        }

        #region IInverseWindowDependency implementation

        UIWindow IInverseWindowDependency.Window { get; set; }

        Window IInverseWindowDependency.ParentWindow { get; set; }

        bool IInverseWindowDependency.IsCloseAnimationActive { get; set; }

        #endregion

        Enum IDialogViewModel.CaptionIcon
        {
            get
            {
                return null;
            }
        }

        bool IDialogViewModel.IsDragMoveAllowed
        {
            get
            {
                // Dragging the window is allowed for the wizard dialog.
                return true;
            }
        }

        /// <summary>
        /// Delegates assigned by the dialog service are discarded; the window is closed through the
        /// wizard's Closed event instead.
        /// </summary>
        Action IDialogViewModel.Show
        {
            set {}
        }
        Action IDialogViewModel.Hide
        {
            set {}
        }
        Func<bool> IDialogViewModel.Activate
        {
            set {}
        }
        Action IDialogViewModel.Close
        {
            set {}
        }
    }
}
