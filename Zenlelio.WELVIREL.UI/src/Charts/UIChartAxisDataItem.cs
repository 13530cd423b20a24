/*
 * Holds a single entry on a chart axis: a value, display content, a tool tip and three flags, each
 * set through SetProperty. The copy constructor takes over all six values from any
 * IUIChartAxisDataItem.
 */
namespace Zenlelio.WELVIREL.UI.Charts
{
	public class UIChartAxisDataItem : UIViewModel, IUIChartAxisDataItem
	{
		#region Constructors

		public UIChartAxisDataItem( )
		{
		}

		public UIChartAxisDataItem( IUIChartAxisDataItem src )
		{
			// src must not be null; its reference values ToolTip and Content are shared with the
			// new item, not cloned.
			ToolTip = src.ToolTip;
			IsEnabled = src.IsEnabled;
			IsHidden = src.IsHidden;
			Content = src.Content;
			Value = src.Value;
			IsPrimary = src.IsPrimary;
		}

		#endregion

		#region IUIChartAxisDataItem implementation

		public object ToolTip
		{
			get => _ToolTip;
			set => this.SetProperty( ref _ToolTip, value ); 
		}

		public bool IsEnabled
		{
			get => _IsEnabled;
			set => this.SetProperty( ref _IsEnabled, value ); 
		}

		public bool IsHidden
		{
			get => _IsHidden;
			set => this.SetProperty( ref _IsHidden, value ); 
		}

		public object Content
		{
			get => _Content;
			set => this.SetProperty( ref _Content, value ); 
		}

		public float Value
		{
			get => _Value;
			set => SetProperty( ref _Value, value ); 
		}

		public bool IsPrimary
		{
			get => _IsPrimary;
			set => this.SetProperty( ref _IsPrimary, value ); 
		}

		#endregion

		#region Private members

		private object _ToolTip;
		private bool _IsEnabled = true;
		private bool _IsHidden;
		private object _Content;
		/// <summary>
		/// Value starts as NaN, so an item never given a value differs from one holding zero.
		/// </summary>
		private float _Value = Single.NaN;
		private bool _IsPrimary;

		#endregion
	}
}
