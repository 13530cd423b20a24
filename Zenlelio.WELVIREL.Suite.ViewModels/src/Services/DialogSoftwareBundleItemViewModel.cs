/*
 * Groups the versions of one software product into a dialog item with one child item per major
 * version. LazyInitialize stores the software list, project extension and parent dialog. The base
 * class's items lifecycle then calls InitItems, which builds the children. ResetItems keeps the
 * current children so that a rebuild reuses them instead of creating new ones. When the selected
 * child changes, the newly selected child gets the previous child's tab index.
 */
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    [ViewModelExport(typeof(IDialogSoftwareBundleItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class DialogSoftwareBundleItemViewModel : HeaderedItemsViewModel<IDialogSoftwareItemUiContract>, IDialogSoftwareBundleItemUiContract,
        ILazyInitialization<(IEnumerable<ISoftware> Software, string ProjectExtension, IOpenProjectFileDialogUiContract Parent)>
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ISettingsServiceContract _SettingsService;
        private List<ISoftware> _SoftwareBundle = [];
        private IDialogSoftwareItemUiContract _SelectedItem;
        private string _ProjectExtension;
        private IOpenProjectFileDialogUiContract _Parent;
        /// <summary>
        /// Snapshot of the children taken by ResetItems. InitItems reads it once for reuse and then
        /// clears it.
        /// </summary>
        private IDialogSoftwareItemUiContract[] _OldItems = [];

        [ImportingConstructor]
        public DialogSoftwareBundleItemViewModel([Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ISettingsServiceContract settingsService)
        {
            _SimpleComponentModelService = simpleComponentModelService;
            _SettingsService = settingsService;
        }

        public void LazyInitialize((IEnumerable<ISoftware> Software, string ProjectExtension, IOpenProjectFileDialogUiContract Parent) parameters)
        {
            if (IsInitialized)
            {
                return;
            }

            _SoftwareBundle = [.. parameters.Software];
            _ProjectExtension = parameters.ProjectExtension;
            _Parent = parameters.Parent;
            // Name comes from the first software in the list and is null when the list is empty.
            Name = _SoftwareBundle.FirstOrDefault()?.Name;
            IsInitialized = true;
        }

        protected override IReadOnlyList<IDialogSoftwareItemUiContract> InitItems()
        {
            var oldItems = _OldItems;
            _OldItems = [];

            // Only the highest Version within each SortingMajorVersion group is kept. For example,
            // 2.0, 2.1 and 3.0 with sorting majors 2, 2 and 3 give children for 3.0 and 2.1, with
            // 3.0 listed first. An old child is reused when its MajorVersion matches.
            var items = _SoftwareBundle.GroupBy(s => s.SortingMajorVersion).Select(group => group.MaxBy(s => s.Version)).Select(s =>
            {
                var existingItem = oldItems.FirstOrDefault(old => old.MajorVersion == s.MajorVersion);
                return existingItem ?? CreateItemViewModel(s);
            }).OrderByDescending(vm => vm.GetSortingMajorVersionAsVersion()).ToArray();

            // With no selection, the highest major version is selected. If that child has no items
            // but does have configurations, it opens on tab index 1.
            if (SelectedItem is null)
            {
                SelectedItem = items.FirstOrDefault();
                if (SelectedItem?.Items.Count == 0)
                {
                    if (SelectedItem?.Configurations.Count > 0)
                    {
                        SelectedItem.SelectedTabIndex = 1;
                    }
                }
            }

            return items;
        }

        protected override void ResetItems()
        {
            // The snapshot must be taken before base.ResetItems runs, so that InitItems can still
            // find the previous children.
            _OldItems = Items?.ToArray() ?? [];
            base.ResetItems();
        }

        protected override object LocalizeHeader(object header)
        {
            // The header argument is not used. The header is the one-line display name of the
            // highest-version software, taken for the current settings culture.
            return _SoftwareBundle.MaxBy(s => s.Version).OneLineDisplayName[_SettingsService.Culture];
        }

        private IDialogSoftwareItemUiContract CreateItemViewModel(ISoftware software)
        {
            // Lazy parameters are added in the order software, project extension, parent.
            return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IDialogSoftwareItemUiContract>()
                .AddLazyParameter(software).AddLazyParameter(_ProjectExtension).AddLazyParameter(_Parent).LazyInitialize();
        }

        private static void OnSelectedItemChanged(IDialogSoftwareItemUiContract oldValue, IDialogSoftwareItemUiContract newValue)
        {
            // No tab index is carried over when there is no previous or no new selection.
            if (oldValue is null || newValue is null)
            {
                return;
            }

            newValue.SelectedTabIndex = oldValue.SelectedTabIndex;
        }

        public string Name { get; private set; }

        public IDialogSoftwareItemUiContract SelectedItem
        {
            get => _SelectedItem;
            set
            {
                // The previous value is captured before SetProperty overwrites the field, and the
                // tab index is copied only when SetProperty reports a change.
                var _selectedItem = _SelectedItem;
                if(SetProperty(ref _SelectedItem, value))
                {
                    OnSelectedItemChanged(_selectedItem, value);
                }
            }
        }

        IReadOnlyList<IDialogSoftwareItemUiContract> IDialogSoftwareBundleItemUiContract.Items => Items;
    }
}
