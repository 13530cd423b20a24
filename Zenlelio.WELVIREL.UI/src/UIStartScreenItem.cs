/*
 * An entry in the start screen's file list that adds default, cancel and highlighted flags, each
 * false at first and stored through the inherited SetProperty.
 */
namespace Zenlelio.WELVIREL.UI
{
   public class UIStartScreenItem : UIFileListItem, IUIStartScreenItem
   {
      #region IUIStartScreenItem Members

      private bool _IsDefault;
      public bool IsDefault
      {
         get => _IsDefault;
         set => SetProperty(ref _IsDefault, value);
      }

      private bool _IsCancel;
      public bool IsCancel
      {
         get => _IsCancel;
         set => SetProperty(ref _IsCancel, value);
      }

      private bool _IsHightlighted;
      public bool IsHightlighted
      {
         get => _IsHightlighted;
         set => SetProperty(ref _IsHightlighted, value);
      }

      #endregion

   }
}
