/*
 * Pairs a scale factor with a unit label. The parameterless constructor leaves ScaleFactor at 0
 * and UnitLabel empty.
 */
namespace Zenlelio.WELVIREL.UI
{
   public class UIUnitDescription : UIViewModel, IUIUnitDescription
   {
      public UIUnitDescription(double scaleFactor, string unitLabel)
      {
         // Fields are assigned directly rather than through the properties, so SetProperty is not
         // called during construction.
         _ScaleFactor = scaleFactor;
         _UnitLabel   = unitLabel;
      }

      public UIUnitDescription()
      {
      }

      #region IUIUnitDescription Members
      private double _ScaleFactor;

      public double ScaleFactor
      {
         get => _ScaleFactor;
         set => SetProperty(ref _ScaleFactor, value);
      }

      /// <summary>
      /// Starts empty rather than null, but the two-argument constructor can still store null.
      /// </summary>
      private string _UnitLabel = string.Empty;

      public string UnitLabel
      {
         get => _UnitLabel;
         set => SetProperty(ref _UnitLabel, value);
      }

      #endregion
   }
}
