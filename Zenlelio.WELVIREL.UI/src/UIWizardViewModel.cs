/*
 * Wizard view model that holds an ordered list of step view models, tracks one selected step and
 * exposes forward, backward and direct-jump commands. Every navigation first asks the current step
 * to deselect, then asks the target to select, through their async hooks. SelectedItem changes
 * only when both return true. When no enabled step follows the current one, forward runs the
 * finish path instead, which executes the optional finish command and raises Closed. Button text,
 * icon, mode and visibility are computed from the neighbouring enabled steps, and step
 * PropertyChanged events are relayed into the wizard's own notifications. A shared flag disables
 * all commands while a navigation's hooks are running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    public class UIWizardViewModel<TItem> : UIViewModel, IUIWizard where TItem : UIWizardItemViewModel
    {
        private readonly        DelegateCommand _ForwardCommand;
        private readonly        DelegateCommand _BackwardCommand;
        private readonly        DelegateCommand<IUIWizardItem> _DirectActivateCommand;

        private                 IUILocalizationData _Title;
        /// <summary>
        /// Stored as a long (1 = enabled, 0 = busy) so that CanCommandExecute can read and write it
        /// through InterlockedHelpers.
        /// </summary>
        private                 long _CanCommandExecute = 1;
        private                 bool _IsEnabled = true;
        private                 TItem _SelectedItem;
        /// <summary>
        /// Starts empty, so the first unsubscribe loop in ReplaceItemsAsyncInt has nothing to
        /// detach.
        /// </summary>
        private                 List<TItem> _Items = new List<TItem>();
        private                 IUILocalizationData _FinishForwardButtonText;
        private                 Enum _FinishForwardButtonIcon;
        private                 EUIWizardButtonMode _FinishForwardButtonMode = EUIWizardButtonMode.Primary;
        private                 bool _IsFinishForwardButtonVisible = true;
        private readonly        ICommand _FinishForwardButtonCommand;
        private                 bool _Result;
        private                 IEnumerable<IUIToolBarItem> _ToolBarItems;
        private                 bool _IsDimmed;

        /// <summary>
        /// Only builds the commands. A derived class must then call ReplaceItemsAsync. Until it
        /// does, SelectedItem stays null, and CanForward, CanBackward and CanDirectActivate all
        /// return false because each requires a selected step.
        /// </summary>
        protected UIWizardViewModel()
        {
            _ForwardCommand = new DelegateCommand(OnForward, CanForward);
            _BackwardCommand = new DelegateCommand(OnBackward, CanBackward);
            _DirectActivateCommand = new DelegateCommand<IUIWizardItem>(OnDirectActivate, CanDirectActivate);
        }

        public UIWizardViewModel(IUILocalizationData                                  title,
                                 IReadOnlyList<TItem>                                 items,
                                 IUILocalizationData                                  finishForwardButtonText,
                                 Enum                                                 finishForwardButtonIcon        = null,
                                 EUIWizardButtonMode                                  finishForwardButtonMode        = EUIWizardButtonMode.Primary,
                                 ICommand                                             finishForwardButtonCommand     = null,
                                 TItem                                                selectedItem                   = null,
                                 IEnumerable<IUIToolBarItem>                          toolBarItems                   = null,
                                 bool                                                 isDimmed                       = false)
            : this()
        {
            _Title = title;
            _FinishForwardButtonText = finishForwardButtonText;
            _FinishForwardButtonMode = finishForwardButtonMode;
            _FinishForwardButtonIcon = finishForwardButtonIcon;
            _FinishForwardButtonCommand = finishForwardButtonCommand;
            _IsDimmed = isDimmed;
            _ToolBarItems = toolBarItems;

            // Makes changes in the finish command's availability re-evaluate ForwardCommand.
            // OnFinishAsync detaches this handler after finishing.
            if (_FinishForwardButtonCommand != null)
                _FinishForwardButtonCommand.CanExecuteChanged += OnFinishForwardButtonCommandCanExecuteChanged;

            // A null or foreign selectedItem falls back to the first item: items [A, B] with
            // selectedItem null selects A. Null or empty items pass through unchanged, so
            // ReplaceItemsAsync throws.
            if (items != null && items.Count > 0 && !items.Contains(selectedItem))
                selectedItem = items[0];
            // Wait() blocks the constructor until the initial step's OnSelectAsync completes. Any
            // exception from it surfaces wrapped in an AggregateException.
            ReplaceItemsAsync(items, selectedItem).Wait();
        }

        /// <summary>
        /// Returns true, letting the wizard close. Derived wizards can override it to refuse.
        /// </summary>
        public virtual bool OnClosing()
        {
            return true;
        }

        /// <summary>
        /// Backing event for the explicit IUIWizard.Closed. It is raised only from OnFinishAsync.
        /// </summary>
        private event Action Closed;
        event Action IUIWizard.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }

        /// <summary>
        /// Not async, so argument errors throw immediately to the caller instead of being stored in
        /// the returned task.
        /// </summary>
        protected Task ReplaceItemsAsync(IReadOnlyList<TItem> items, TItem selectedItem)
        {
            if (items == null)
                throw new ArgumentNullException(nameof(items));
            if (items.Count == 0)
                throw new ArgumentException("Items can not be empty", nameof(items));
            if (selectedItem == null)
                throw new ArgumentNullException(nameof(selectedItem));
            if (!items.Contains(selectedItem))
                throw new ArgumentException("Selected item should be also included in items collection", nameof(selectedItem));

            return ReplaceItemsAsyncInt(items, selectedItem);
        }

        /// <summary>
        /// Detaches the old items before swapping the list, so removed steps stop driving
        /// notifications. The previous selection receives no OnDeselectAsync call.
        /// </summary>
        private async Task ReplaceItemsAsyncInt(IReadOnlyList<TItem> items, TItem selectedItem)
        {
            foreach (TItem item in _Items)
                item.PropertyChanged -= OnItemPropertyChanged;
            _Items = new List<TItem>(items);
            foreach (TItem item in _Items)
                item.PropertyChanged += OnItemPropertyChanged;
            CanCommandExecute = false;
            // The new selection gets null as its previous step. The commands stay disabled until
            // this hook finishes, and its Boolean result is not consulted.
            await selectedItem.OnSelectAsync(null, EUIWizardNavigationType.Direct).ConfigureAwait(false);
            CanCommandExecute = true;
            SelectedItem = selectedItem;

            OnPropertyChanged(nameof(Items));
            // An empty property name takes the catch-all branch, which refreshes every command and
            // every derived button property at once.
            OnItemPropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Maps a step's property name to the wizard members that depend on it. The sender is not
        /// checked, so changes on any subscribed step, not only the selected one, trigger these
        /// raises. A null property name matches no case and does nothing.
        /// </summary>
        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "":
                    _ForwardCommand.RaiseCanExecuteChanged();
                    _BackwardCommand.RaiseCanExecuteChanged();
                    _DirectActivateCommand.RaiseCanExecuteChanged();
                    OnPropertyChanged(nameof(ForwardButtonText));
                    OnPropertyChanged(nameof(BackwardButtonText));
                    OnPropertyChanged(nameof(ForwardButtonIcon));
                    OnPropertyChanged(nameof(BackwardButtonIcon));
                    OnPropertyChanged(nameof(ForwardButtonMode));
                    OnPropertyChanged(nameof(BackwardButtonMode));
                    OnPropertyChanged(nameof(IsForwardButtonVisible));
                    OnPropertyChanged(nameof(IsBackwardButtonVisible));
                    OnPropertyChanged(nameof(Title));
                    OnPropertyChanged(nameof(ItemSecondaryContent));
                    OnPropertyChanged(nameof(IsTabPanelVisible));
                    break;
                case nameof(UIWizardItemViewModel.CanSelect):
                    _ForwardCommand.RaiseCanExecuteChanged();
                    _BackwardCommand.RaiseCanExecuteChanged();
                    _DirectActivateCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(UIWizardItemViewModel.CanDeselectDirect):
                    _DirectActivateCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(UIWizardItemViewModel.CanDeselectForward):
                    _ForwardCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(UIWizardItemViewModel.CanDeselectBackward):
                    _BackwardCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(UIWizardItemViewModel.ForwardHereButtonText):
                    OnPropertyChanged(nameof(ForwardButtonText));
                    break;
                case nameof(UIWizardItemViewModel.BackwardHereButtonText):
                    OnPropertyChanged(nameof(BackwardButtonText));
                    break;
                case nameof(UIWizardItemViewModel.ForwardHereButtonIcon):
                    OnPropertyChanged(nameof(ForwardButtonIcon));
                    break;
                case nameof(UIWizardItemViewModel.BackwardHereButtonIcon):
                    OnPropertyChanged(nameof(BackwardButtonIcon));
                    break;
                case nameof(UIWizardItemViewModel.ForwardHereButtonMode):
                    OnPropertyChanged(nameof(ForwardButtonMode));
                    break;
                case nameof(UIWizardItemViewModel.BackwardHereButtonMode):
                    OnPropertyChanged(nameof(BackwardButtonMode));
                    break;
                case nameof(UIWizardItemViewModel.IsForwardHereButtonVisible):
                    OnPropertyChanged(nameof(IsForwardButtonVisible));
                    break;
                case nameof(UIWizardItemViewModel.IsBackwardHereButtonVisible):
                    OnPropertyChanged(nameof(IsBackwardButtonVisible));
                    break;
                case nameof(UIWizardItemViewModel.WizardTitle):
                    OnPropertyChanged(nameof(Title));
                    break;
                case nameof(UIWizardItemViewModel.IsWizardDimmed):
                    OnPropertyChanged(nameof(IsDimmed));
                    break;
                case nameof(UIWizardItemViewModel.SecondaryContent):
                    OnPropertyChanged(nameof(ItemSecondaryContent));
                    break;
                case nameof(UIWizardItemViewModel.IsTabPanelVisible):
                    OnPropertyChanged(nameof(IsTabPanelVisible));
                    break;
            }
        }

        /// <summary>
        /// Reached from OnForward when no enabled step follows. If the finish command reports it
        /// cannot run, this returns false and the wizard stays open. Otherwise it executes the
        /// command, detaches the CanExecuteChanged handler and raises Closed. Returning true makes
        /// OnForward set SelectedItem to null.
        /// </summary>
        protected virtual Task<bool> OnFinishAsync(TItem deselectedItem)
        {
            if (_FinishForwardButtonCommand?.CanExecute(null) == false)
            {
                return Task.FromResult(false);
            }
                
            _FinishForwardButtonCommand?.Execute(null);
            if (_FinishForwardButtonCommand != null)
                _FinishForwardButtonCommand.CanExecuteChanged -= OnFinishForwardButtonCommandCanExecuteChanged;
            Closed?.Invoke();

            return Task.FromResult(true);
        }
        /// <summary>
        /// With no finish command, finishing is always allowed.
        /// </summary>
        protected virtual bool GetCanFinish()
        {
            return _FinishForwardButtonCommand?.CanExecute(null) ?? true;
        }
        /// <summary>
        /// Only ForwardCommand consults GetCanFinish, so derived classes call this when their
        /// override's answer changes.
        /// </summary>
        protected void RaiseGetCanFinishChanged()
        {
            _ForwardCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns the first enabled step after the current one, skipping disabled steps. For [A,
        /// B, C] with A selected and B disabled, it returns C. Null means there is nothing further,
        /// which forward treats as finish. It throws if the selection is not in the list.
        /// </summary>
        protected virtual TItem GetNextItem()
        {
            if (SelectedItem == null)
                return null;
            int idx = _Items.IndexOf(SelectedItem);
            if (idx < 0)
                throw new IndexOutOfRangeException(nameof(SelectedItem));
            TItem item = _Items.Skip(idx + 1).FirstOrDefault((step) => step.IsEnabled);
            return item;
        }

        /// <summary>
        /// Mirror of GetNextItem. It returns the closest enabled step before the current one: for
        /// [A, B, C] with C selected and B disabled, it returns A.
        /// </summary>
        protected virtual TItem GetPrevItem()
        {
            if (SelectedItem == null)
                return null;
            int idx = _Items.IndexOf(SelectedItem);
            if (idx < 0)
                throw new IndexOutOfRangeException(nameof(SelectedItem));
            TItem item = _Items.Take(idx).LastOrDefault((step) => step.IsEnabled);
            return item;
        }

        public IUILocalizationData Title
        {
            // A non-null WizardTitle on the selected step overrides the wizard-level title.
            get => SelectedItem?.WizardTitle ?? _Title;
            protected set => SetProperty(ref _Title, value);
        }

        public bool IsEnabled
        {
            get => _IsEnabled;
            protected set => SetProperty(ref _IsEnabled, value);
        }

        public TItem SelectedItem
        {
            get => _SelectedItem;
            // Private, so the selection only moves through navigation or ReplaceItemsAsyncInt. On
            // change it re-announces every value derived from the selection and re-queries forward
            // and backward.
            private set
            {
                if (SetProperty(ref _SelectedItem, value))
                {
                    OnPropertyChanged(nameof(IsTabPanelVisible));
                    OnPropertyChanged(nameof(ItemSecondaryContent));
                    OnPropertyChanged(nameof(ForwardButtonText));
                    OnPropertyChanged(nameof(BackwardButtonText));
                    OnPropertyChanged(nameof(ForwardButtonIcon));
                    OnPropertyChanged(nameof(BackwardButtonIcon));
                    OnPropertyChanged(nameof(ForwardButtonMode));
                    OnPropertyChanged(nameof(BackwardButtonMode));
                    OnPropertyChanged(nameof(IsForwardButtonVisible));
                    OnPropertyChanged(nameof(IsBackwardButtonVisible));
                    OnPropertyChanged(nameof(Title));
                    _ForwardCommand.RaiseCanExecuteChanged();
                    _BackwardCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand ForwardCommand => _ForwardCommand;
        public ICommand BackwardCommand => _BackwardCommand;
        public ICommand<IUIWizardItem> DirectActivateCommand => _DirectActivateCommand;
        /// <summary>
        /// These button properties are recomputed on every read through GetNextItem or GetPrevItem.
        /// Forward falls back to the finish settings when no next step exists. Backward falls back
        /// to null, Default or hidden.
        /// </summary>
        public IUILocalizationData ForwardButtonText => GetNextItem()?.ForwardHereButtonText ?? FinishForwardButtonText;
        public IUILocalizationData BackwardButtonText => GetPrevItem()?.BackwardHereButtonText;
        public Enum ForwardButtonIcon => GetNextItem()?.ForwardHereButtonIcon ?? FinishForwardButtonIcon;
        public Enum BackwardButtonIcon => GetPrevItem()?.BackwardHereButtonIcon;
        public EUIWizardButtonMode ForwardButtonMode => GetNextItem()?.ForwardHereButtonMode ?? FinishForwardButtonMode;
        public EUIWizardButtonMode BackwardButtonMode => GetPrevItem()?.BackwardHereButtonMode ?? EUIWizardButtonMode.Default;
        public bool IsForwardButtonVisible => GetNextItem()?.IsForwardHereButtonVisible ?? IsFinishForwardButtonVisible;
        public bool IsBackwardButtonVisible => GetPrevItem()?.IsBackwardHereButtonVisible ?? false;

        public IUIWizardItemSecondaryContent ItemSecondaryContent => SelectedItem?.SecondaryContent;

        public bool Result
        {
            get => _Result;
            set => SetProperty(ref _Result, value);
        }

        public IEnumerable<IUIToolBarItem> ToolBarItems
        {
            get => _ToolBarItems;
            protected set => SetProperty(ref _ToolBarItems, value);
        }

        /// <summary>
        /// Shown by default when nothing is selected.
        /// </summary>
        public bool IsTabPanelVisible => SelectedItem?.IsTabPanelVisible ?? true;

        public bool IsDimmed
        {
            // The selected step's IsWizardDimmed overrides the wizard-level flag.
            get => SelectedItem?.IsWizardDimmed ?? _IsDimmed;
            protected set => SetProperty(ref _IsDimmed, value);
        }

        /// <summary>
        /// Disables all commands for the duration. The &amp;&amp; short-circuits, so the target's
        /// OnSelectAsync, or OnFinishAsync when there is no next step, runs only after the current
        /// step agreed to deselect. The target receives the still-unchanged SelectedItem as its
        /// previous step. The flag is restored before SelectedItem is assigned, so the re-query
        /// raised by the setter sees the wizard as idle again.
        /// </summary>
        private async void OnForward()
        {
            CanCommandExecute = false;

            // find next item to navigate forward
            TItem item = GetNextItem();

            if ((SelectedItem == null || await SelectedItem.OnDeselectAsync(item, EUIWizardNavigationType.Forward).ConfigureAwait(false)) &&
                (item != null ? await item.OnSelectAsync(SelectedItem, EUIWizardNavigationType.Forward).ConfigureAwait(false) : await OnFinishAsync(SelectedItem).ConfigureAwait(false)))
            {
                CanCommandExecute = true;
                SelectedItem = item;
            }
            else
            {
                CanCommandExecute = true;
            }
        }

        private bool CanForward()
        {
            TItem item = GetNextItem();
            // Forward is possible only when the wizard is idle, the current step allows forward
            // deselection, and either the next step can be selected or, if there is none,
            // GetCanFinish returns true.
            return (CanCommandExecute && SelectedItem?.CanDeselectForward == true && (item?.CanSelect ?? GetCanFinish()));
        }

        /// <summary>
        /// Same sequence as OnForward but with no finish branch. It dereferences item, so it
        /// expects a previous enabled step, which CanBackward requires.
        /// </summary>
        private async void OnBackward()
        {
            CanCommandExecute = false;

            TItem item = GetPrevItem();

            if ((SelectedItem == null || await SelectedItem.OnDeselectAsync(item, EUIWizardNavigationType.Backward).ConfigureAwait(false)) &&
                await item.OnSelectAsync(SelectedItem, EUIWizardNavigationType.Backward).ConfigureAwait(false))
            {
                CanCommandExecute = true;
                SelectedItem = item;
            }
            else
            {
                CanCommandExecute = true;
            }
        }

        private bool CanBackward()
        {
            // Requires an idle wizard, a current step that allows backward deselection, and a
            // selectable previous step.
            return (CanCommandExecute && SelectedItem?.CanDeselectBackward == true && GetPrevItem()?.CanSelect == true);
        }

        /// <summary>
        /// The target is cast to TItem. The selection changes only if the current step accepts a
        /// direct deselect and the target accepts selection.
        /// </summary>
        private async void OnDirectActivate(IUIWizardItem step)
        {
            CanCommandExecute = false;

            if ((SelectedItem == null || await SelectedItem.OnDeselectAsync((TItem) step, EUIWizardNavigationType.Direct).ConfigureAwait(false)) &&
                (step == null || await ((TItem) step).OnSelectAsync(SelectedItem, EUIWizardNavigationType.Direct).ConfigureAwait(false)))
            {
                CanCommandExecute = true;
                SelectedItem = (TItem) step;
            }
            else
            {
                CanCommandExecute = true;
            }
        }

        private bool CanDirectActivate(IUIWizardItem step)
        {
            // A null step yields false. A step that is not a TItem throws InvalidCastException at
            // the cast.
            return (CanCommandExecute && SelectedItem?.CanDeselectDirect == true && ((TItem) step)?.CanSelect == true);
        }

        protected Enum                   FinishForwardButtonIcon  { get => _FinishForwardButtonIcon;  set { if (SetProperty(ref _FinishForwardButtonIcon , value)) { OnPropertyChanged(nameof(ForwardButtonIcon )); } } }
        protected EUIWizardButtonMode    FinishForwardButtonMode  { get => _FinishForwardButtonMode;  set { if (SetProperty(ref _FinishForwardButtonMode , value)) { OnPropertyChanged(nameof(ForwardButtonMode )); } } }
        protected IUILocalizationData    FinishForwardButtonText  { get => _FinishForwardButtonText;  set { if (SetProperty(ref _FinishForwardButtonText , value)) { OnPropertyChanged(nameof(ForwardButtonText )); } } }
        /// <summary>
        /// When a finish command is present, the finish button reports visible regardless of the
        /// stored flag.
        /// </summary>
        protected bool                   IsFinishForwardButtonVisible        { get => _FinishForwardButtonCommand != null || _IsFinishForwardButtonVisible;        set { if (SetProperty(ref _IsFinishForwardButtonVisible, value)) { OnPropertyChanged(nameof(IsForwardButtonVisible)); } } }

        /// <summary>
        /// Read-only view of the current list. ReplaceItemsAsyncInt replaces the list wholesale, so
        /// callers should not hold the reference across replacements.
        /// </summary>
        protected IReadOnlyList<TItem>   Items                               { get => _Items;                             }

        IUIWizardItem IUIWizard.SelectedItem => SelectedItem;

        IReadOnlyList<IUIWizardItem>    IUIWizard.Items                     { get => _Items; }

        private void OnFinishForwardButtonCommandCanExecuteChanged(object sender, EventArgs e)
        {
            RaiseGetCanFinishChanged();
        }

        /// <summary>
        /// Gate shared by all three Can* checks and cleared at the start of each navigation.
        /// Changing it raises no notification; commands are re-queried when SelectedItem changes or
        /// a step property changes.
        /// </summary>
        private bool CanCommandExecute
        {
            get => InterlockedHelpers.GetLongThreadSafe(ref _CanCommandExecute) != 0;
            set => InterlockedHelpers.ExchangeLongThreadSafe(ref _CanCommandExecute, value ? 1 : 0);
        }
    }
}
