using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Automation;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
  #region UIMessageBoxViewModel

  /// <summary>
  /// <para lang="en">Implementation class of the <see cref="IUIMessageBox"/> interface</para>
  /// <para lang="de">Implementierungsklasse des <see cref="IUIMessageBox"/>-Interfaces</para>
  /// </summary>
  internal class UIMessageBoxViewModel : UIQuestionViewModel, IUIMessageBox, IDialogViewModel, IInverseWindowDependency
  {
    #region Fields

    private readonly DialogService _DialogService;

    #region IUIMessageDialog Members

    private object _Tag;

    #endregion

    private readonly bool _IsTestMode;

    private bool _ActivateMainWindowOnClose;
    private bool _IsDimmed;

    private object _Content;

    #endregion

    #region Constructors

    /// <summary>
    /// <para lang="en">Creates a new instance of the <see cref="UIMessageBoxViewModel"/> class.</para>
    /// <para lang="de">Erstellt eine neue Instanz der <see cref="UIMessageBoxViewModel"/>-Klasse.</para>
    /// </summary>
    /// <param name="dialogService"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public UIMessageBoxViewModel(DialogService dialogService)
      : this(dialogService, null)
    { }

    /// <summary>
    /// <para lang="en">Creates a new instance of the <see cref="UIMessageBoxViewModel"/> class.</para>
    /// <para lang="de">Erstellt eine neue Instanz der <see cref="UIMessageBoxViewModel"/>-Klasse.</para>
    /// </summary>
    /// <param name="dialogService"></param>
    /// <param name="src"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public UIMessageBoxViewModel(DialogService dialogService, IUIMessageBox src)
      : base(src)
    {
      if (dialogService == null) throw new ArgumentNullException("dialogService");
      _DialogService = dialogService;
      ((IInverseWindowDependency)this).Window = null;
      // The internal list of message box buttons is kept in step with the base class's
      // notification buttons, so buttons added through either list show up in both.
      _Synchronizer.FirstCollection = _Buttons;
      _Synchronizer.SecondCollection = base.Buttons;
    }

    /// <summary>
    /// <para lang="en">Creates a new instance of the <see cref="UIMessageBoxViewModel"/> class in test mode, without a dialog service.</para>
    /// <para lang="de">Erstellt eine neue Instanz der <see cref="UIMessageBoxViewModel"/>-Klasse im Testmodus, ohne Dialogdienst.</para>
    /// </summary>
    internal UIMessageBoxViewModel()
    {
      // Test mode has no dialog service or window, so ShowDialog returns null and Close only
      // records the result.
      _IsTestMode = true;
      ((IInverseWindowDependency)this).Window = null;
      _Synchronizer.FirstCollection = _Buttons;
      _Synchronizer.SecondCollection = base.Buttons;
    }

    #endregion

    #region Properties
    /// <summary>
    /// The automation id defaults to a fixed value so UI automation can locate the message box. It
    /// can be overridden for each instance.
    /// </summary>
    private string _AutomationId = "45A4548A-2319-4A09-83B1-16BDC4786FC7" ;
    public string AutomationId
    {
      get { return _AutomationId; }
      set { SetProperty(ref _AutomationId, value); }
    }
    internal bool IsAnimated { get; set; } = true;

    #region IUIMessageDialog Members

    #region Tag

    public object Tag
    {
      get { return _Tag; }
      set { SetProperty(ref _Tag, value); }
    }

    #endregion

    /// <summary>
    /// <para lang="en">Gets the message box result set by one of the <see cref="Close"/> methods.</para>
    /// <para lang="de">Ruft das von einer der <see cref="Close"/>-Methoden festgelegte Meldungsfeldergebnis ab.</para>
    /// </summary>
    /// <value></value>
    /// <returns>
    /// <para lang="en">The <see cref="EUIMessageBoxResult"/> value indicating the users response.</para>
    /// <para lang="de">Der <see cref="EUIMessageBoxResult"/>-Wert, der die Antwort des Benutzers angibt.</para>
    /// </returns>
    public EUIMessageBoxResult Result { get; private set; }

    #endregion

    /// <summary>
    /// <para lang="en">Gets or sets if the the main window will be activated after closing the dialog</para>
    /// <para lang="de">Ruft ab oder legt fest ob nach dem schließen des Dialogs das Hauptfenster aktiviert werden soll.</para>
    /// </summary>
    public bool ActivateMainWindowOnClose
    {
      get { return _ActivateMainWindowOnClose; }
      set { SetProperty(ref _ActivateMainWindowOnClose, value); }
    }

    /// <summary>
    /// Gets or sets if the owner is dimmed while the dialog is opened
    /// </summary>
    public bool IsDimmed
    {
      get { return _IsDimmed; }
      set { SetProperty(ref _IsDimmed, value); }
    }

    /// <summary>
    /// Gets or sets a user definied content object which contains additional information needed to show a message dialog.
    /// </summary>
    public object Content
    {
      get { return _Content; }
      set { SetProperty(ref _Content, value); }
    }
    #endregion

    /// <summary>
    /// The mapping runs both ways. Message box buttons pass into the base list unchanged, and base
    /// entries that are not IUIMessageBoxButton are left out of the message box list by the filter.
    /// </summary>
    private readonly UICollectionSynchronizationInt<IUIMessageBoxButton, IUINotificationButton> _Synchronizer = new UICollectionSynchronizationInt<IUIMessageBoxButton, IUINotificationButton>(
      f => f,
      s => s as IUIMessageBoxButton,
      f => f != null,
      s => s is IUIMessageBoxButton);

    #region IUIMessageDialog Members

    public Boolean? ShowDialog()
    {
      // Without a dialog service, as in test mode, no dialog is shown and the result is null.
      return _DialogService == null ? default(Boolean?) : _DialogService.ShowCustomDialog(this);
    }

    public void Close(EUIMessageBoxResult result)
    {
      // The window is set from outside while the dialog is shown. Outside test mode, a null window
      // means the dialog is not open.
      var window = ((IInverseWindowDependency)this).Window;
      if (!_IsTestMode && window == null)
        throw new Exception("Can not close already closed dialog.");
      // Result is set before DialogResult. Assigning DialogResult on a modal WPF window closes it,
      // so a reader woken by the close already sees the value.
      Result = result;
      
      switch (result)
      {
        case EUIMessageBoxResult.OK:
        case EUIMessageBoxResult.YES: 
        case EUIMessageBoxResult.RETRY:
          if (window != null) window.DialogResult = true;
          break;
        case EUIMessageBoxResult.NO:
          if (window != null) window.DialogResult = false;
          break;
        // None and Cancel leave DialogResult as null, which a modal ShowDialog caller also treats
        // as not confirmed. Any result not listed leaves DialogResult unchanged.
        case EUIMessageBoxResult.NONE:
        case EUIMessageBoxResult.CANCEL:
          if (window != null) window.DialogResult = null;
          break;        
      }

      // While the close animation is running, the window is not closed here. OnClosing also
      // refuses to close during that time, so the animation can finish before the window goes
      // away.
      if (!((IInverseWindowDependency)this).IsCloseAnimationActive)
        window?.Close();
    }

    #region IInverseWindowDependency Members

    UIWindow IInverseWindowDependency.Window { get; set; }

    Window IInverseWindowDependency.ParentWindow { get; set; }

    bool IInverseWindowDependency.IsCloseAnimationActive { get; set; }

    #endregion

    #region IDialogViewModel Members

    void IDialogViewModel.OnActivated() { }

    void IDialogViewModel.OnDeactivated() { }

    void IDialogViewModel.OnClosed() { }

    /// <summary>
    /// Closing is vetoed while the close animation runs, which stops a close from cutting the
    /// animation short.
    /// </summary>
    bool IDialogViewModel.OnClosing() { return !((IInverseWindowDependency)this).IsCloseAnimationActive; }

    #endregion

    #endregion

    IList<IUIMessageBoxButton> IUIMessageBox.Buttons { get { return _Buttons; } }
    private readonly ObservableCollection<IUIMessageBoxButton> _Buttons = new ObservableCollection<IUIMessageBoxButton>();

    #region Methods overridden

    #region UIMessageViewModel

    #region Caption

    string IUIMessageBox.Caption
    {
      get { return Caption; }
      // A null caption is stored as an empty string, so the caption is never null.
      set { Caption = value == null ? String.Empty : value; }
    }

    #endregion

    #region CaptionIcon

    Enum IDialogViewModel.CaptionIcon { get { return null; } }

    #endregion

    #endregion

    #region IDialogViewModel Members

    bool IDialogViewModel.IsDragMoveAllowed
    {
      get { return true; }
    }

    /// <summary>
    /// These delegate setters accept the value and drop it. The message box is shown and closed
    /// only through the dialog service and Close.
    /// </summary>
    Action IDialogViewModel.Show
    {
      set {  }
    }

    Action IDialogViewModel.Hide
    {
      set {  }
    }

    Func<Boolean> IDialogViewModel.Activate
    {
      set {  }
    }

    Action IDialogViewModel.Close
    {
      set { }
    }

    IEnumerable<IUIToolBarItem> IDialogViewModel.ToolBarItems { get { return null; } }

    #endregion

    #region IUIMessageBox Members

    string IUIMessageBox.Instruction
    {
      get { return Instruction; }
      set { Instruction = value; }
    }

    string IUIMessageBox.Text
    {
      get { return Text; }
      set { Text = value; }
    }

    EUIMessageBoxIcon IUIMessageBox.Icon
    {
      get { return Icon; }
      set { Icon = value; }
    }

    Enum IUIMessageBox.CustomIcon
    {
      get { return CustomIcon; }
      set { CustomIcon = value; }
    }

    string IUIMessageBox.QuestionText
    {
      get { return QuestionText; }
      set { QuestionText = value; }
    }

    bool IUIMessageBox.IsDetailsExpanded
    {
      get { return IsDetailsExpanded; }
      set { IsDetailsExpanded = value; }
    }

    string IUIMessageBox.DetailsCollapsedLabel
    {
      get { return DetailsCollapsedLabel; }
      set { DetailsCollapsedLabel = value; }
    }

    string IUIMessageBox.DetailsExpandedLabel
    {
      get { return DetailsExpandedLabel; }
      set { DetailsExpandedLabel = value; }
    }

    IList<string> IUIMessageBox.DetailsExpandedTexts { get { return DetailsExpandedTexts; }   }

    #endregion

    #endregion
  }

  #endregion
}
