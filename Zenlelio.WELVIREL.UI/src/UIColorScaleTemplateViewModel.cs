/*
 * Holds one named color scale template with its gradient brush, an optional base brush and flags
 * that allow or forbid renaming and deleting, each stored through SetProperty.
 */
namespace Zenlelio.WELVIREL.UI {
    public class UIColorScaleTemplateViewModel : UIViewModel, IUIColorScaleTemplate {
        private string _Name = string.Empty;
        private UIBrushData _Brush;
        private bool _CanRename = true;
        private bool _CanDelete = true;
        private UIBrushData _BaseBrush;

        public string Name {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        public UIBrushData Brush {
            get => _Brush;
            set => SetProperty(ref _Brush, value);
        }

        /// <summary>
        /// True by default; the built-in templates in UIColorScaleHelpers set both CanRename and
        /// CanDelete to false.
        /// </summary>
        public bool CanRename {
            get => _CanRename;
            set => SetProperty(ref _CanRename, value);
        }

        public bool CanDelete {
            get => _CanDelete;
            set => SetProperty(ref _CanDelete, value);
        }

        public UIBrushData BaseBrush {
            get => _BaseBrush;
            set => SetProperty(ref _BaseBrush, value);
        }
    }
}
