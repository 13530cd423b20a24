/*
 * Holds the view-model state of one chart axis: an id, the ids of the data series tied to it, its
 * labelled Items, and display values such as range, viewport, filter, precision and type. Every
 * settable value goes through SetProperty. ChartDataUpdated can only be called through the
 * IUIChartAxisData interface. It touches nothing else and re-announces MinMax only while either
 * end of MinMax is NaN or infinite.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
	public class UIChartAxisData : UIViewModel, IUIChartAxisData
	{
		public IUIObservableCollection<IUIChartAxisDataItem> Items { get; } = new UIObservableCollection<IUIChartAxisDataItem>();

		#region Constructors

		public UIChartAxisData( IEnumerable<Guid> dataIds = null )
			: this( null, dataIds )
		{
		}

		public UIChartAxisData( Guid? id, IEnumerable<Guid> dataIds = null )
		{
			// A null id gets a fresh random Guid, so two axes built without ids never share one.
			Id = id ?? Guid.NewGuid();
			// The ids are copied into a new ObservableCollection, so later changes to the caller's
			// sequence do not reach the axis; null gives an empty list.
			DataIds = dataIds != null ? new ObservableCollection<Guid>( dataIds ) : new ObservableCollection<Guid>();
		}

		#endregion

		#region IUIChartAxisData implementation

		void IUIChartAxisData.ChartDataUpdated()
		{
			// Raises a change notification for MinMax without assigning it. With the default
			// Undefined (NaN, NaN) this fires on every call, while a finite range such as (0, 10)
			// raises nothing.
			if ( float.IsNaN( MinMax.Min ) || float.IsNaN( MinMax.Max ) || float.IsInfinity( MinMax.Min ) || float.IsInfinity( MinMax.Max ) )
				OnPropertyChanged( nameof( MinMax ) );
		}

		#endregion

		#region IUIChartAxisDataReadOnly implementation

		public Guid Id { get; }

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
			set => this.SetProperty(ref _IsHidden, value);
		}

		public IList<Guid> DataIds { get; }

		public UIChartMinMax MinMax
		{
			get => _MinMax;
			set => this.SetProperty( ref _MinMax, value ); 
		}

		public UIChartMinMax ViewPort
		{
			get => _ViewPort;
			set => this.SetProperty( ref _ViewPort, value ); 
		}

		public float DynamicItemsFrequency
		{
			get => _DynamicItemsFrequency;
			set => SetProperty( ref _DynamicItemsFrequency, value ); 
		}

		public UIChartAxisDataFilter Filter
		{
			get => _Filter;
			set => this.SetProperty( ref _Filter, value ); 
		}

		public byte? Precision
		{
			get => _Precision;
			set => this.SetProperty( ref _Precision, value ); 
		}

		public EUIChartAxisDataType Type
		{
			get => _Type;
			set => this.SetProperty( ref _Type, value ); 
		}

		IEnumerable<Guid> IUIChartAxisData.DataIds => DataIds;

		IEnumerable<IUIChartAxisDataItem> IUIChartAxisData.Items => Items;

		public bool IsPrimary
		{
			get => _IsPrimary;
			set => this.SetProperty(ref _IsPrimary, value);
		}

		#endregion

		#region Private members

		private object _ToolTip;
		/// <summary>
		/// Axes start enabled, with MinMax as Undefined and DynamicItemsFrequency as NaN rather
		/// than zero.
		/// </summary>
		private bool _IsEnabled = true;
		private bool _IsHidden;
		private UIChartMinMax _MinMax = UIChartMinMax.Undefined;
		private UIChartMinMax _ViewPort;
		private float _DynamicItemsFrequency = Single.NaN;
		private UIChartAxisDataFilter _Filter;
		private byte? _Precision;
		private EUIChartAxisDataType _Type;
		private bool _IsPrimary;

		#endregion
	}
}
