/*
 * Base view model for one wizard step. It holds the bindable state the wizard uses for navigation:
 * enabled, active, can-enter and can-leave flags, a tooltip, and forward and backward button texts
 * and icons, each raising change notification through SetProperty. The parent wizard is kept for
 * derived steps and is used here only to reach the engine for logging. Derived steps override
 * OnEnter, OnLeave and CustomArea. The defaults allow every transition, clear CanEnter on leaving
 * and provide no custom area.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    internal class WizardStepViewModelBase : UIViewModel, IWizardStepUiContract
    {
        protected readonly IWizardUiContractEx _Parent;

        public WizardStepViewModelBase(IWizardUiContractEx parent)
        {
            // A null parent is rejected at construction, so Log and derived steps can use _Parent
            // without checking it.
            _Parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        /// <inheritdoc />
        public virtual bool OnEnter(IWizardStepUiContract leavingStep)
        {
            // The default always allows entry; only an override can refuse it by returning false.
            return true;
        }

        /// <inheritdoc />
        public virtual bool OnLeave(IWizardStepUiContract enteringStep)
        {
            // Forcing wizard next button disabled
            CanEnter = false;
            return true;
        }

        protected void Log(string message)
        {
            // Prefixed with the runtime type name, so each line shows which derived step wrote it.
            // Nothing is logged when the parent's model or engine is null.
            _Parent.Model?.Engine?.Log(WixToolset.BootstrapperApplicationApi.LogLevel.Standard, $"[{GetType().Name}]: " + message);
        }

        /// <inheritdoc />
        public ILocalizationData Header => new StringLocalizationData(GetType().Name);

        private ILocalizationData _ToolTip;
        /// <inheritdoc />
        public ILocalizationData ToolTip
        {
            get { return _ToolTip; }
            set { SetProperty(ref _ToolTip, value); }
        }

        /// <summary>
        /// Steps start enabled and can be entered and left; IsActive starts false until the wizard
        /// sets it.
        /// </summary>
        private bool _IsEnabled = true;
        /// <inheritdoc />
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }

        private bool _IsActive;
        /// <inheritdoc />
        public bool IsActive
        {
            get { return _IsActive; }
            set { SetProperty(ref _IsActive, value); }
        }

        private bool _CanEnter = true;
        /// <inheritdoc />
        public bool CanEnter
        {
            get { return _CanEnter; }
            set
            {
                SetProperty(ref _CanEnter, value);
            }
        }

        private bool _CanLeave = true;
        /// <inheritdoc />
        public bool CanLeave
        {
            get { return _CanLeave; }
            set
            {
                SetProperty(ref _CanLeave, value);
            }
        }



        private ILocalizationData _ForwardHereButtonText;
        /// <inheritdoc />
        public ILocalizationData ForwardHereButtonText
        {
            get
            {
                return _ForwardHereButtonText;
            }
            set { SetProperty(ref _ForwardHereButtonText, value); }
        }

        private ILocalizationData _BackwardHereButtonText;
        /// <inheritdoc />
        public ILocalizationData BackwardHereButtonText
        {
            get { return _BackwardHereButtonText; }
            set { SetProperty(ref _BackwardHereButtonText, value); }
        }

        private Enum _ForwardHereButtonIcon;
        /// <inheritdoc />
        public Enum ForwardHereButtonIcon
        {
            get { return _ForwardHereButtonIcon; }
            set { SetProperty(ref _ForwardHereButtonIcon, value); }
        }

        private Enum _BackwardHereButtonIcon;
        /// <inheritdoc cref="ForwardHereButtonIcon"/>
        public Enum BackwardHereButtonIcon
        {
            get { return _BackwardHereButtonIcon; }
            set { SetProperty(ref _BackwardHereButtonIcon, value); }
        }

        /// <inheritdoc />
        public virtual IWizardCustomAreaUiContract CustomArea => null;
    }
}
