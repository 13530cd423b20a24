/*
 * Holds a caption and a text for a property error, each stored through the base view model's
 * SetProperty.
 */
namespace Zenlelio.WELVIREL.UI
{
    public class UIPropertyErrorInfoViewModel : UIViewModel, IUIPropertyErrorInfo
    {

        #region Fields
        private string _Caption;
        private string _Text;
        #endregion

        #region  Properties

        public string Caption
        {
            get { return _Caption; }
            set { SetProperty(ref _Caption, value); }

        }

        public string Text
        {
            get { return _Text; }
            set { SetProperty(ref _Text, value); }

        }

        #endregion
        #region Constructor
        public UIPropertyErrorInfoViewModel()
        {
        }


        /// <summary>
        /// Goes through the property setters, so SetProperty runs for both values.
        /// </summary>
        public UIPropertyErrorInfoViewModel(string caption, string text)
        {
            Caption = caption;
            Text = text;
        }
        #endregion
    }
}
