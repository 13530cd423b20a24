/*
 * Wraps one application document for display and opening. LazyInitialize stores the document from
 * a one-element tuple and copies its name, and it must run before the command is used, since both
 * command methods read the stored document. OpenDocumentCommand opens the document and posts an
 * error notification when that fails. Its can-execute check also sets Tooltip, so the tooltip
 * follows the most recent accessibility check.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
  [ViewModelExport( typeof( IContentAppDocumentsUiContract ) )]
  [PartCreationPolicy( CreationPolicy.NonShared )]
  public class ContentAppDocumentsViewModel : UIViewModel, IContentAppDocumentsUiContract, ILazyInitialization<ValueTuple<ISoftwareAppDocument>>
  {
    private ISoftwareAppDocument _AppDocument;
    private string _Name;
    private string _Tooltip;

    private readonly ILogger _Logger;
    private readonly INotificationServiceExContract _NotificationService;

    [ImportingConstructorAttribute]
    public ContentAppDocumentsViewModel(
      [Import] INotificationServiceExContract notificationService,
      [Import] ILoggerFactory loggerFactory )
    {
      _NotificationService = notificationService;
      _Logger = loggerFactory.CreateLogger( typeof( ContentAppDocumentsViewModel ) );
    }

    public void LazyInitialize( ValueTuple<ISoftwareAppDocument> parameters )
    {
      // Later calls do nothing, so the first document passed in stays bound for the life of the
      // instance.
      if ( IsInitialized )
      {
        return;
      }

      _AppDocument = parameters.Item1;
      Name = _AppDocument.Name;

      IsInitialized = true;
    }

    public string Name
    {
      get => _Name;
      private set => SetProperty( ref _Name, value );
    }

    public string Tooltip
    {
      get => _Tooltip;
      private set => SetProperty( ref _Tooltip, value );
    }

    public ICommand OpenDocumentCommand
    {
      // Each read of the property builds a new command, and every instance is bound to the same
      // stored document.
      get { return new DelegateCommand( OnOpenDocumentAsync, CanExecuteOpenDocument ); }
    }

    private async void OnOpenDocumentAsync()
    {
      _Logger.LogInformation( "Open document '{documentName}'", _Name );
      
      // A false result leads to an error notification that pairs the failed-to-open title with the
      // file-does-not-exist message.
      bool success = await _AppDocument.OpenAsync();
      if ( !success )
      {
        _NotificationService.AddNotification( new NotificationData( NotificationType.Error, new ResourcesSerializableLocalizationData( LocalizationKey.FAILED_TO_OPEN_DOCUMENT ), new ResourcesSerializableLocalizationData( LocalizationKey.FILE_DOES_NOT_EXIST ), false ), true );
      }
    }

    private bool CanExecuteOpenDocument()
    {
      bool canExecute = _AppDocument.GetIsAccessible();
      // Tooltip is cleared when the document is accessible; otherwise it holds the localized
      // not-accessible text in the current UI culture.
      Tooltip = canExecute ? null : ResourcesLocalization.Localize( LocalizationKey.FILE_NOT_ACCESSIBLE, CultureInfo.CurrentUICulture );

      return canExecute;
    }

    public bool IsInitialized { get; private set; }
  }
}
