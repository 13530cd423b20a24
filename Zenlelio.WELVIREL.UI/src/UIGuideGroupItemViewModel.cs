/*
 * Holds the header, tooltip, state and highlight flag of one item in a guide group, each stored
 * through SetProperty.
 */
namespace Zenlelio.WELVIREL.UI {
    using Zenlelio.WELVIREL.UI.Enumerations;

    public class UIGuideGroupItemViewModel : UIViewModel, IUIGuideGroupItem {
        private string _Header = string.Empty;
        private object _ToolTip;
        private EUIGuideGroupItemState _State = EUIGuideGroupItemState.Optional;
        private bool _IsHighlighted;

        public UIGuideGroupItemViewModel() {
        }

        /// <summary>
        /// Writes the fields directly, so SetProperty is not called during construction; the
        /// tooltip is stored as a string in an object field, and State keeps its Optional default
        /// only with the parameterless constructor.
        /// </summary>
        public UIGuideGroupItemViewModel(string header, string toolTip, EUIGuideGroupItemState state) {
            _Header = header;
            _ToolTip = toolTip;
            _State = state;
        }

        public string Header {
            get => _Header;
            set => SetProperty(ref _Header, value);
        }
        public object ToolTip {
            get => _ToolTip;
            set => SetProperty(ref _ToolTip, value);
        }

        public EUIGuideGroupItemState State {
            get => _State;
            set => SetProperty(ref _State, value);
        }

        public bool IsHighlighted {
            get => _IsHighlighted;
            set => SetProperty(ref _IsHighlighted, value);
        }
    }
}
