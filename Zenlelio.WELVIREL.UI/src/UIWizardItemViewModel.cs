/*
 * Abstract base view model for one wizard page, holding its header, selection rules, wizard-wide
 * settings, contextual forward and backward button settings and optional secondary content. Every
 * property raises change notification through SetProperty, and subclasses change most of them
 * through protected setters. Selection state moves only through OnSelectAsync and OnDeselectAsync,
 * which set IsSelected and report success. Selecting an item also marks it Visited.
 */
namespace Zenlelio.WELVIREL.UI
{
    using System;
    using System.Threading.Tasks;

    public abstract class UIWizardItemViewModel : UIViewModel, IUIWizardItem
    {
        private IUILocalizationData _WizardTitle;
        private IUILocalizationData _Header;
        private object _ToolTip;

        /// <summary>
        /// Text, icon, mode and visibility for this page's forward and backward contextual buttons;
        /// the texts and icons start null and the modes at the enum's default value.
        /// </summary>
        private IUILocalizationData _ForwardHereButtonText;
        private IUILocalizationData _BackwardHereButtonText;
        private Enum _ForwardHereButtonIcon;
        private Enum _BackwardHereButtonIcon;
        private EUIWizardButtonMode _ForwardHereButtonMode;
        private EUIWizardButtonMode _BackwardHereButtonMode;

        private IUIWizardItemSecondaryContent _SecondaryContent;

        /// <summary>
        /// Starts false, unlike the other selection flags below, which start true.
        /// </summary>
        private bool _CanDeselectDirect;

        private bool _Visited;
        private bool _IsSelected;
        /// <summary>
        /// Starts null, a third state besides true and false.
        /// </summary>
        private bool? _IsWizardDimmed;
        /// <summary>
        /// These flags start true, so a new page is selectable, enabled and leavable in both
        /// directions, and shows both contextual buttons and the tab panel until a subclass changes
        /// them.
        /// </summary>
        private bool _IsForwardHereButtonVisible = true;
        private bool _IsBackwardHereButtonVisible = true;
        private bool _CanSelect = true;
        private bool _CanDeselectForward = true;
        private bool _CanDeselectBackward = true;
        private bool _IsEnabled = true;
        private bool _IsTabPanelVisible = true;


        protected UIWizardItemViewModel() { }



        /// <summary>
        /// The base version marks the page selected, which also sets Visited, and returns a
        /// completed true; it ignores both parameters. Because IsSelected has a private setter, an
        /// override must call this base method for the selection state to change.
        /// </summary>
        public virtual Task<bool> OnSelectAsync(UIWizardItemViewModel deselectedItem, EUIWizardNavigationType navigationType)
        {
            this.IsSelected = true;
            return Task.FromResult(true);
        }
        /// <summary>
        /// The base version clears IsSelected and returns a completed true; Visited stays set.
        /// </summary>
        public virtual Task<bool> OnDeselectAsync(UIWizardItemViewModel selectedItem, EUIWizardNavigationType navigationType)
        {
            this.IsSelected = false;
            return Task.FromResult(true);
        }



        #region General Configurations

        public IUILocalizationData Header
        {
            get { return this._Header; }
            protected set { this.SetProperty(ref this._Header, value); }
        }
        public object ToolTip
        {
            get { return this._ToolTip; }
            protected set { this.SetProperty(ref this._ToolTip, value); }
        }

        public bool IsSelected
        {
            get { return this._IsSelected; }
            // Visited is set only when SetProperty returns true and the new value is true. No
            // shown code clears it, so a page that has been selected once stays visited.
            private set { if (this.SetProperty(ref this._IsSelected, value) && value) this.Visited = true; }
        }
        public bool IsEnabled
        {
            get { return this._IsEnabled; }
            protected set { this.SetProperty(ref this._IsEnabled, value); }
        }
        public bool Visited
        {
            get { return this._Visited; }
            private set { this.SetProperty(ref this._Visited, value); }
        }
        public bool IsTabPanelVisible
        {
            get { return this._IsTabPanelVisible; }
            protected set { this.SetProperty(ref this._IsTabPanelVisible, value); }
        }

        #endregion

        #region Selection Behavior

        public bool CanSelect
        {
            get { return this._CanSelect; }
            protected set { this.SetProperty(ref this._CanSelect, value); }
        }
        public bool CanDeselectDirect
        {
            get { return this._CanDeselectDirect; }
            protected set { this.SetProperty(ref this._CanDeselectDirect, value); }
        }
        public bool CanDeselectForward
        {
            get { return this._CanDeselectForward; }
            protected set { this.SetProperty(ref this._CanDeselectForward, value); }
        }
        public bool CanDeselectBackward
        {
            get { return this._CanDeselectBackward; }
            protected set { this.SetProperty(ref this._CanDeselectBackward, value); }
        }

        #endregion

        #region Wizard Configurations

        public IUILocalizationData WizardTitle
        {
            get { return this._WizardTitle; }
            protected set { this.SetProperty(ref this._WizardTitle, value); }
        }
        public bool? IsWizardDimmed
        {
            get { return this._IsWizardDimmed; }
            protected set { this.SetProperty(ref this._IsWizardDimmed, value); }
        }

        #endregion

        #region Contextual Buttons Configurations

        public Enum ForwardHereButtonIcon
        {
            get { return this._ForwardHereButtonIcon; }
            protected set { this.SetProperty(ref this._ForwardHereButtonIcon, value); }
        }
        public IUILocalizationData ForwardHereButtonText
        {
            get { return this._ForwardHereButtonText; }
            protected set { this.SetProperty(ref this._ForwardHereButtonText, value); }
        }
        public EUIWizardButtonMode ForwardHereButtonMode
        {
            get { return this._ForwardHereButtonMode; }
            protected set { this.SetProperty(ref this._ForwardHereButtonMode, value); }
        }
        public bool IsForwardHereButtonVisible
        {
            get { return this._IsForwardHereButtonVisible; }
            protected set { this.SetProperty(ref this._IsForwardHereButtonVisible, value); }
        }

        public Enum BackwardHereButtonIcon
        {
            get { return this._BackwardHereButtonIcon; }
            protected set { this.SetProperty(ref this._BackwardHereButtonIcon, value); }
        }
        public IUILocalizationData BackwardHereButtonText
        {
            get { return this._BackwardHereButtonText; }
            protected set { this.SetProperty(ref this._BackwardHereButtonText, value); }
        }
        public EUIWizardButtonMode BackwardHereButtonMode
        {
            get { return this._BackwardHereButtonMode; }
            protected set { this.SetProperty(ref this._BackwardHereButtonMode, value); }
        }
        public bool IsBackwardHereButtonVisible
        {
            get { return this._IsBackwardHereButtonVisible; }
            protected set { this.SetProperty(ref this._IsBackwardHereButtonVisible, value); }
        }

        #endregion

        #region Secondary

        /// <summary>
        /// Null until a subclass assigns content.
        /// </summary>
        public IUIWizardItemSecondaryContent SecondaryContent
        {
            get { return this._SecondaryContent; }
            protected set { this.SetProperty(ref this._SecondaryContent, value); }
        }

        #endregion
    }
}
