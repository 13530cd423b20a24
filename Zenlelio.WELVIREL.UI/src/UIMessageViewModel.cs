using System;

using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Represents a view model for a message.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    /// <seealso cref="IUIMessage" />
    public class UIMessageViewModel : UIViewModel, IUIMessage
    {
        #region Private Fields

        /// <summary>
        /// CustomIcon defaults to NoType. The copy constructor overwrites it with src.CustomIcon
        /// even when that value is null.
        /// </summary>
        private Enum _CustomIcon = EUIIconsInternal.NoType;

        private string _Caption;

        private string _Instruction;

        private string _Text;

        private EUIMessageBoxIcon _Icon;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UIMessageViewModel"/> class.
        /// </summary>
        public UIMessageViewModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIMessageViewModel"/> class.
        /// </summary>
        /// <param name="src">A source to copy data from.</param>
        public UIMessageViewModel(IUIMessage src)
        {
            // A null source leaves the defaults: null strings, the default Icon value and NoType
            // for CustomIcon.
            if (src != null)
            {
                // The copy writes the fields directly rather than calling the setters, so
                // SetProperty is not run during construction.
                _Caption = src.Caption;
                _Instruction = src.Instruction;
                _Text = src.Text;
                _Icon = src.Icon;
                _CustomIcon = src.CustomIcon;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a caption text.
        /// </summary>
        public string Caption
        {
            get { return _Caption; }
            set { SetProperty(ref _Caption,  value); }
        }

        /// <summary>
        /// Gets or sets an instruction.
        /// </summary>
        public string Instruction
        {
            get { return _Instruction; }
            set { SetProperty(ref _Instruction, value); }
        }

        /// <summary>
        /// Gets or sets a text.
        /// </summary>
        public string Text
        {
            get { return _Text; }
            set { SetProperty(ref _Text, value); }
        }

        /// <summary>
        /// Gets or sets an icon.
        /// </summary>
        public EUIMessageBoxIcon Icon
        {
            get { return _Icon; }
            set { SetProperty(ref _Icon, value); }
        }

        /// <summary>
        /// Gets or sets a custom icon.
        /// </summary>
        public Enum CustomIcon
        {
            get { return _CustomIcon; }
            set { SetProperty(ref _CustomIcon, value); }
        }
        #endregion
    }
}
