/*
 * Holds a question notification, built either empty or as a copy of another IUIQuestion. The
 * source is passed on to the base constructor. The copy takes the text, label and expanded-state
 * values and puts the detail texts into a new ObservableCollection. After copying, adding to or
 * removing from one question's list does not change the other's.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zenlelio.WELVIREL.UI
{
   public class UIQuestionViewModel : UINotificationViewModel, IUIQuestion
   {
      private string                              _QuestionText;

      private bool                                _IsDetailsExpanded;
      private string                              _DetailsCollapsedLabel;
      private string                              _DetailsExpandedLabel;
      /// <summary>
      /// Readonly and set only in the constructors, so the list object never changes; callers edit
      /// its contents through DetailsExpandedTexts.
      /// </summary>
      private readonly ObservableCollection<string> _DetailsExpandedTexts;

      public UIQuestionViewModel()
         : this(null)
      {
      }

      public UIQuestionViewModel(IUIQuestion src)
            : base(src)
      {
         // The parameterless constructor passes null here, so only the empty list is created and
         // every other field keeps its default; returning early keeps src from being dereferenced.
         if (null == src)
         {
            _DetailsExpandedTexts = new ObservableCollection<string>();
            return;
         }
         _QuestionText         = src.QuestionText;
         _IsDetailsExpanded    = src.IsDetailsExpanded;
         _DetailsCollapsedLabel= src.DetailsCollapsedLabel;
         _DetailsExpandedLabel = src.DetailsExpandedLabel;
         // A null src.DetailsExpandedTexts makes the ObservableCollection constructor throw
         // ArgumentNullException.
         _DetailsExpandedTexts = new ObservableCollection<string>(src.DetailsExpandedTexts);
      }

      #region IUIQuestion Members

      public string QuestionText 
      {
         get => _QuestionText;
         set => SetProperty(ref _QuestionText, value);
      }

      public bool IsDetailsExpanded 
      {
         get => _IsDetailsExpanded;
         set => SetProperty(ref _IsDetailsExpanded, value);
      }

      public string DetailsCollapsedLabel 
      {
         get => _DetailsCollapsedLabel;
         set => SetProperty(ref _DetailsCollapsedLabel, value);
      }

      public string DetailsExpandedLabel 
      {
         get => _DetailsExpandedLabel;
         set => SetProperty(ref _DetailsExpandedLabel, value);
      }

      public IList<string> DetailsExpandedTexts => _DetailsExpandedTexts;

      IEnumerable<string> IUIQuestion.DetailsExpandedTexts => DetailsExpandedTexts;

      #endregion
   }
}
