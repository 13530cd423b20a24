/*
 * Text block whose static constructor makes default style lookup use its own type as key, so a
 * theme style can target it separately.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.Suite.Views;

[ExcludeFromCodeCoverage]
internal class SuiteTextBlock : UITextBlock
{
	static SuiteTextBlock()
	{
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SuiteTextBlock), new FrameworkPropertyMetadata(typeof(SuiteTextBlock)));
	}
}
