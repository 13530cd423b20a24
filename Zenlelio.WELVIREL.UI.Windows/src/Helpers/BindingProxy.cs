using System;
using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	/// <summary>
	/// Provides a simple freezable class wrapping a data object as a dependency property to ensure it is updated within the data context in a later time.
	/// </summary>
	[Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)"), EditorBrowsable(EditorBrowsableState.Never)]
	public class BindingProxy : Freezable
	{
		/// <summary>
		/// Identifies the <see cref="Data"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the wrapped data.
		/// </summary>
		/// <remarks>
		/// This is a dependency property. For information, see the <see cref="DataProperty" />.
		/// </remarks>
		public object Data
		{
			// Values are stored as a dependency property on a Freezable, so they can be reached
			// from resources that are outside the visual tree.
			get => this.GetValue(DataProperty);
			set => this.SetValue(DataProperty, value);
		}

		/// <summary>
		/// When implemented in a derived class, creates a new instance of the Freezable derived class.
		/// </summary>
		/// <remarks>
		/// This implementation returns a new instance of the <see cref="BindingProxy"/> class.
		/// </remarks>
		/// <returns>
		/// A new <see cref="BindingProxy"/> instance.
		/// </returns>
		protected override Freezable CreateInstanceCore() => new BindingProxy();
	}
}
