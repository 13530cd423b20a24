/*
 * Obsolete and hidden from editor browsing: loads UIBitmapData either from a file name or from a
 * stream.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Zenlelio.WELVIREL.UI
{
  [Obsolete("This interface is no longer supported. (Functionality will be removed with version 15.0)")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IUIBitmapDataService
  {
    UIBitmapData Load(string fileName);
    UIBitmapData Load(Stream stream);
  }
}
