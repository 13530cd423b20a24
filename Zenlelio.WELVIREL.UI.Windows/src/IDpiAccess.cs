/*
 * Abstracts looking up the DPI scale that applies to a given visual.
 */
using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows
{
	internal interface IDpiAccess
	{
		DpiScale GetDpi(Visual visual);
	}
}
