/*
 * Holds the display name and availability of one required license. The values are set once through
 * LazyInitialize and are read-only afterwards.
 */
using System;
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
   [ViewModelExport(typeof(IContentAppRequiredLicenseUiContract))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   public class ContentAppRequiredLicenseViewModel : UIViewModel, IContentAppRequiredLicenseUiContract, ILazyInitialization<(string name, bool isAvailable)>
   {
      /// <summary>
      /// Calls after the first successful one are ignored. A null or empty name throws before any
      /// state changes, so IsInitialized stays false and the call can be repeated.
      /// </summary>
      public void LazyInitialize((string name, bool isAvailable) parameters)
      {
         if (IsInitialized)
         {
            return;
         }
         ArgumentException.ThrowIfNullOrEmpty(parameters.name, "parameters.Name");

         Name = parameters.name;
         IsAvailable = parameters.isAvailable;

         IsInitialized = true;
      }

      public string Name { get; private set; }

      public bool IsAvailable { get; private set; }

      public bool IsInitialized { get; private set; }
   }
}
