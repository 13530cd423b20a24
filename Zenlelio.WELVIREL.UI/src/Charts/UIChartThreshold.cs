/*
 * Wraps one observable float threshold for a chart; changes go through the base SetProperty, and
 * Undefined holds NaN.
 */
namespace Zenlelio.WELVIREL.UI.Charts
{
    public class UIChartThreshold : UIViewModel, IUIChartThreshold
    {
        #region Public static data members

        public static readonly UIChartThreshold Undefined =new UIChartThreshold(float.NaN);

        #endregion
        #region Private data members

        private float _Value;

        #endregion
        #region Constructors

        public UIChartThreshold(float value)
        {
            _Value=value;
        }

        #endregion
        #region Public properties

        public float Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }

        #endregion
    }
}
