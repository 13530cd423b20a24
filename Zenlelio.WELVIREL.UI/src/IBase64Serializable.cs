/*
 * Export produces a Base64Container and Import reads one back; the interface is hidden from editor
 * browsing.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IBase64Serializable
  {
    Base64Container Export();

    void Import(Base64Container base64);
  }
}
