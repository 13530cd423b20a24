/*
 * Directions of wizard navigation: forward, backward, or a direct jump to a page.
 */
namespace Zenlelio.WELVIREL.UI
{
  public enum EUIWizardNavigationType
  {
    Forward,
    Backward,
    Direct
  }
}
