/*
 * Visual emphasis a wizard button can take: default, highlighted or primary.
 */
namespace Zenlelio.WELVIREL.UI
{
  public enum EUIWizardButtonMode
  {
    Default,
    Highlight,
    Primary,
  }
}
