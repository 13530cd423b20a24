/*
 * Holds the state of one navigation bar entry: icon, header, subheader, content, command, group,
 * description and selection and backstage flags. It also holds a list of toolbar items and a
 * badge's text and visibility. Every property setter stores its value through the inherited
 * SetProperty. The toolbar list and the badge members are also exposed to interface callers, who
 * read the same backing fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
   public class UINavigationBarItemViewModel : UIToolBarItemViewModel, IUINavigationBarBadgeItem
   {
      private Enum                        _Icon;
      private object                      _Content;
      private bool                        _IsSelected;
      private object                      _Header;
      private ICommand                    _Command;
      private object                      _CommandParameter;
      private object                      _SubHeader;
      private object                      _GroupId;
      private string                      _Description;
      private bool                        _IsBackstage;
      /// <summary>
      /// IsSelectable starts true, so a new item can be selected unless a caller turns it off;
      /// every other flag starts false.
      /// </summary>
      private bool                        _IsSelectable = true;

      /// <summary>
      /// Typed as Enum, so a value of any enum type can be assigned; nothing here reads or
      /// interprets it.
      /// </summary>
      public Enum Icon
      {
         get => _Icon;
         set => SetProperty(ref _Icon, value);
      }

      public object Content
      {
         get => _Content;
         set => SetProperty(ref _Content, value);
      }

      public bool IsSelected
      {
         get => _IsSelected;
         set => SetProperty(ref _IsSelected, value);
      }

      public object Header
      {
         get => _Header;
         set => SetProperty(ref _Header, value);
      }

      public ICommand Command
      {
         get => _Command;
         set => SetProperty(ref _Command, value);
      }

      public object CommandParameter
      {
         get => _CommandParameter;
         set => SetProperty(ref _CommandParameter, value);
      }

      public object SubHeader
      {
         get => _SubHeader;
         set => SetProperty(ref _SubHeader, value);
      }

      public object GroupId
      {
         get => _GroupId;
         set => SetProperty(ref _GroupId, value);
      }

      public string Description
      {
         get => _Description;
         set => SetProperty(ref _Description, value);
      }

      public bool IsBackstage
      {
         get => _IsBackstage;
         set => SetProperty(ref _IsBackstage, value);
      }

      public bool IsSelectable
      {
         get => _IsSelectable;
         set => SetProperty(ref _IsSelectable, value);
      }

      /// <summary>
      /// Starts as an empty UIObservableCollection, so a new item never has a null list; the setter
      /// can still replace it with any IList, including null.
      /// </summary>
      System.Collections.Generic.IList<IUIToolBarItem> _ToolBarItems = new UIObservableCollection<IUIToolBarItem>();

      public System.Collections.Generic.IList<IUIToolBarItem> ToolBarItems
      {
         get => _ToolBarItems;
         set => SetProperty(ref _ToolBarItems, value);
      }

      /// <summary>
      /// The explicit interface member returns the current ToolBarItems list as an IEnumerable, so
      /// interface callers see any later replacement made through the setter.
      /// </summary>
      System.Collections.Generic.IEnumerable<IUIToolBarItem> IUINavigationBarItem.ToolBarItems => ToolBarItems;

      #region IUINavigationBarBadgeItem

      private string _BadgeText;

      public string BadgeText
      {
         get => _BadgeText;
         set => SetProperty(ref _BadgeText, value);
      }

      /// <summary>
      /// The badge starts Collapsed, so setting BadgeText alone does not show it; a caller must
      /// also set BadgeVisibility.
      /// </summary>
      System.Windows.Visibility _BadgeVisibility = System.Windows.Visibility.Collapsed;

      public System.Windows.Visibility BadgeVisibility
      {
         get => _BadgeVisibility;
         set => SetProperty(ref _BadgeVisibility, value);
      }
      #endregion
   }
}
