namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Represents a progress message.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    /// <seealso cref="IUIProgressMessage" />
    public class UIProgressMessageViewModel : UIViewModel, IUIProgressMessage
    {
        #region Private Fields

        private string _Caption;

        private string _Instruction;

        /// <summary>
        /// Percentage is a nullable byte. Null means no percentage is known, and any value up to
        /// 255 is accepted without clamping to 100.
        /// </summary>
        private byte? _Percentage;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UIProgressMessageViewModel"/> class.
        /// </summary>
        public UIProgressMessageViewModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIProgressMessageViewModel"/> class.
        /// </summary>
        /// <param name="src">A source to copy data from.</param>
        public UIProgressMessageViewModel(IUIProgressMessage src)
        {
            // A null source leaves Caption, Instruction and Percentage all null.
            if (src != null)
            {
                // Caption and Instruction go through their setters, while Percentage is written
                // straight to the field. Only the first two pass through SetProperty during
                // construction.
                Caption = src.Caption;
                Instruction = src.Instruction;
                _Percentage = src.Percentage;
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
            set { SetProperty(ref _Caption, value); }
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
        /// Gets or sets a percentage.
        /// </summary>
        public byte? Percentage
        {
            get { return _Percentage; }
            set { SetProperty(ref _Percentage, value); }
        }
        #endregion
    }
}
