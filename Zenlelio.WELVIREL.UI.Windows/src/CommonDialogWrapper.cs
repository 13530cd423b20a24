using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
  #region CommonDialogWrapper

  /// <summary>
  /// Common dialog wrapper base class.
  /// </summary>
  internal abstract class CommonDialogWrapper : ICommonDialog
  {
    #region Fields

    /// <summary>
    /// Kept as the base CommonDialog so one ShowDialog covers both open and save dialogs; each
    /// subclass keeps its own typed reference for members the base type lacks.
    /// </summary>
    private readonly CommonDialog _Dialog;
    private readonly Window _Window;
    private readonly EventHandler _Loaded;
    private readonly EventHandler _Closed;

    #endregion
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CommonDialogWrapper"/> class.
    /// </summary>
    /// <param name="dialog">The dialog.</param>
    /// <param name="window">The window.</param>
    /// <param name="loaded">The load event.</param>
    /// <param name="closed">The closed event.</param>
    protected CommonDialogWrapper(CommonDialog dialog, Window window, EventHandler loaded, EventHandler closed)
    {
      _Dialog = dialog;
      _Window = window;
      _Loaded = loaded;
      _Closed = closed;
    }

    #endregion
    #region Ctrl

    #region ICommonDialog implementation

    /// <summary>
    /// The loaded callback runs before the modal call and the closed callback after it returns, so
    /// the dialog service can track that a dialog sits above its windows for exactly that span. If
    /// ShowDialog throws, the closed callback is skipped.
    /// </summary>
    public bool? ShowDialog()
    {
      if (_Loaded != null) _Loaded(this, new EventArgs());
      // Passing the window makes it the owner, so the dialog stays above it and the window is
      // disabled while it is open. The result is true for OK, false for cancel, and it is returned
      // unchanged.
      var result = _Dialog.ShowDialog(_Window);
      if (_Closed != null) _Closed(this, new EventArgs());
      return result;
    }
    public object Tag
    {
      get { return _Dialog.Tag; }
      set { _Dialog.Tag = value; }
    }

    #endregion

    #endregion
  }

  #endregion
  #region FileDialogWrapper

  /// <summary>
  /// File dialog wrapper base class.
  /// </summary>
  /// <seealso cref="IFileDialog"/>
  internal abstract class FileDialogWrapper : CommonDialogWrapper, IFileDialog
  {
    /// <summary>
    /// Same object as the base field, typed as FileDialog so the file-specific properties can be
    /// forwarded without casting.
    /// </summary>
    private readonly FileDialog _Dialog;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FileDialogWrapper"/> class.
    /// </summary>
    /// <param name="dialog">The dialog.</param>
    /// <param name="window">The window.</param>
    /// <param name="loaded">The load event.</param>
    /// <param name="closed">The closed event.</param>
    protected FileDialogWrapper(FileDialog dialog, Window window, EventHandler loaded, EventHandler closed)
      : base(dialog, window, loaded, closed)
    {
      _Dialog = dialog;
    }

    #endregion
    #region Ctrl

    #region IFileDialog implementation

    public bool AddExtension
    {
      get { return _Dialog.AddExtension; }
      set { _Dialog.AddExtension = value; }
    }
    public bool CheckFileExists
    {
      get { return _Dialog.CheckFileExists; }
      set { _Dialog.CheckFileExists = value; }
    }
    public bool CheckPathExists
    {
      get { return _Dialog.CheckPathExists; }
      set { _Dialog.CheckPathExists = value; }
    }
    public System.Collections.Generic.IList<UIFileDialogCustomPlace> CustomPlaces
    {
      get
      {
        // A custom place holds either a path or a known-folder Guid. The dynamic cast picks the
        // constructor overload at run time, taking the Guid only when the path is blank. The
        // getter returns a new list each time, so changes to that list never reach the dialog.
        return _Dialog.CustomPlaces.Select(p => new UIFileDialogCustomPlace(String.IsNullOrWhiteSpace(p.Path) ? (dynamic)p.KnownFolder : p.Path)).ToList();
      }
      set
      {
        // Mirrors the getter in the other direction, and the assignment replaces the whole list. A
        // null value throws here, because Select is called on it.
        _Dialog.CustomPlaces = value.Select(p => new FileDialogCustomPlace(String.IsNullOrWhiteSpace(p.Path) ? (dynamic)p.KnownFolder : p.Path)).ToList();
      }
    }
    public string DefaultExt
    {
      get { return _Dialog.DefaultExt; }
      set { _Dialog.DefaultExt = value; }
    }
    public bool DereferenceLinks
    {
      get { return _Dialog.DereferenceLinks; }
      set { _Dialog.DereferenceLinks = value; }
    }
    public string FileName
    {
      get { return _Dialog.FileName; }
      set { _Dialog.FileName = value; }
    }
    /// <summary>
    /// Read-only, because only the dialog fills these after it closes. Each entry is a full path.
    /// </summary>
    public string[] FileNames 
    {
      get { return _Dialog.FileNames; }
    }
    public string Filter
    {
      get { return _Dialog.Filter; }
      set { _Dialog.Filter = value; }
    }
    /// <summary>
    /// The dialog counts the filter index from 1, not 0. For "Text|*.txt|All|*.*", 2 selects "All".
    /// </summary>
    public int FilterIndex
    {
      get { return _Dialog.FilterIndex; }
      set { _Dialog.FilterIndex = value; }
    }
    public string InitialDirectory
    {
      get { return _Dialog.InitialDirectory; }
      set { _Dialog.InitialDirectory = value; }
    }
    public bool RestoreDirectory
    {
      get { return _Dialog.RestoreDirectory; }
      set { _Dialog.RestoreDirectory = value; }
    }
    /// <summary>
    /// File name and extension without the directory, so "C:\a\b.txt" gives "b.txt".
    /// </summary>
    public string SafeFileName
    {
      get { return _Dialog.SafeFileName; }
    }
    public string[] SafeFileNames
    {
      get { return _Dialog.SafeFileNames; }
    }
    public string Title
    {
      get { return _Dialog.Title; }
      set { _Dialog.Title = value; }
    }
    public bool ValidateNames
    {
      get { return _Dialog.ValidateNames; }
      set { _Dialog.ValidateNames = value; }
    }

    #endregion

    #endregion
  }

  #endregion
  #region FolderBrowserDialogWrapper

  /// <summary>
  /// Folder browser dialog wrapper class.
  /// </summary>
  /// <seealso cref="IFolderBrowserDialog"/>
  internal sealed class FolderBrowserDialogWrapper : IFolderBrowserDialog
  {
    #region Fields

    /// <summary>
    /// A Windows Forms dialog, because WPF offers no folder picker. It needs a Win32 owner handle
    /// rather than a WPF Window.
    /// </summary>
    private readonly System.Windows.Forms.FolderBrowserDialog _Dialog;
    private readonly Window _Window;
    private readonly EventHandler _Loaded;
    private readonly EventHandler _Closed;

    #endregion
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FolderBrowserDialogWrapper"/> class.
    /// </summary>
    /// <param name="dialog">The dialog.</param>
    /// <param name="window">The window.</param>
    /// <param name="loaded">The load event.</param>
    /// <param name="closed">The closed event.</param>
    public FolderBrowserDialogWrapper(System.Windows.Forms.FolderBrowserDialog dialog, Window window, EventHandler loaded, EventHandler closed)
    {
      _Dialog = dialog;
      _Window = window;
      _Loaded = loaded;
      _Closed = closed;
    }

    #endregion
    #region Ctrl

    #region ICommonDialog implementation

    /// <summary>
    /// The open and close callbacks use the same bracketing as CommonDialogWrapper.ShowDialog, so
    /// the dialog service handles both kinds of dialog alike.
    /// </summary>
    public bool? ShowDialog()
    {
      if (_Loaded != null) _Loaded(this, new EventArgs());
      
      // The handler is attached only while the dialog is shown and removed afterwards, so repeated
      // calls never stack handlers on the shared dialog instance.
      _Dialog.HelpRequest += OnDialogHelpRequest;
      // Turning off auto upgrade keeps the classic folder tree dialog, which is the style that
      // raises HelpRequest.
      _Dialog.AutoUpgradeEnabled = false;
      
      // The WPF window's HWND is wrapped as an IWin32Window so the Forms dialog is owned by it and
      // stays modal above it. If the window has no handle yet, the handle is zero and the dialog
      // has no owner.
      var result = _Dialog.ShowDialog(new Win32Window
      {
        Handle = new System.Windows.Interop.WindowInteropHelper(_Window).Handle
      });
      
      _Dialog.HelpRequest -= OnDialogHelpRequest;
      if (_Closed != null) _Closed(this, new EventArgs());
      
      // The Forms DialogResult is mapped onto the WPF bool? convention. OK and Yes give true, No
      // gives null, and Cancel or anything else gives false.
      switch (result)
      {
        case System.Windows.Forms.DialogResult.No:
          return null;
        case System.Windows.Forms.DialogResult.OK:
        case System.Windows.Forms.DialogResult.Yes:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Called when the dialog requests a help page. Relay event to interface consumer.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">Not used.</param>
    private void OnDialogHelpRequest(object sender, EventArgs e)
    {
      // The delegate is copied to a local first, so it cannot become null between the check and
      // the call.
      var handler = HelpRequest;
      if (handler != null) handler(this);
    }

    public object Tag
    {
      get { return _Dialog.Tag; }
      set { _Dialog.Tag = value; }
    }

    #endregion

    public bool ShowNewFolderButton
    {
      get { return _Dialog.ShowNewFolderButton; }
      set { _Dialog.ShowNewFolderButton = value; }
    }

    public string SelectedPath
    {
      get { return _Dialog.SelectedPath; }
      set { _Dialog.SelectedPath = value; }
    }

    public Environment.SpecialFolder RootFolder
    {
      get { return _Dialog.RootFolder; }
      set { _Dialog.RootFolder = value; }
    }

    public string Description
    {
      get { return _Dialog.Description; }
      set { _Dialog.Description = value; }
    }

    /// <summary>
    /// The getter is private, so consumers can only assign the help callback. A null value means
    /// help requests are ignored.
    /// </summary>
    public Action<IFolderBrowserDialog> HelpRequest { private get; set; }

    /// <summary>
    /// IWin32Window implementation.
    /// </summary>
    private struct Win32Window : System.Windows.Forms.IWin32Window
    {
      /// <summary>
      /// The handle
      /// </summary>
      public IntPtr Handle { get; set; }
    }

    #endregion
  }

  #endregion
  #region OpenFileDialogWrapper

  #region IOpenFileDialog

  /// <summary>
  /// Open file dialog wrapper class.
  /// </summary>
  /// <seealso cref="IOpenFileDialog"/>
  internal sealed class OpenFileDialogWrapper : FileDialogWrapper, IOpenFileDialog
  {
    private readonly OpenFileDialog _Dialog;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpenFileDialogWrapper"/> class.
    /// </summary>
    /// <param name="dialog">The dialog.</param>
    /// <param name="window">The window.</param>
    /// <param name="loaded">The load event.</param>
    /// <param name="closed">The closed event.</param>
    public OpenFileDialogWrapper(OpenFileDialog dialog, Window window, EventHandler loaded, EventHandler closed)
      : base(dialog, window, loaded, closed)
    {
      _Dialog = dialog;
    }

    #endregion
    #region Ctrl

    #region IOpenFileDialog implementation

    public bool Multiselect
    {
      get { return _Dialog.Multiselect; }
      set { _Dialog.Multiselect = value; }
    }
    public bool ShowReadOnly
    {
      get { return _Dialog.ShowReadOnly; }
      set { _Dialog.ShowReadOnly = value; }
    }

    #endregion

    #endregion
  }

  #endregion

  #endregion
  #region SaveFileDialogWrapper

  /// <summary>
  /// Save file dialog wrapper class.
  /// </summary>
  /// <seealso cref="ISaveFileDialog"/>
  internal sealed class SaveFileDialogWrapper : FileDialogWrapper, ISaveFileDialog
  {
    private readonly SaveFileDialog _Dialog;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SaveFileDialogWrapper"/> class.
    /// </summary>
    /// <param name="dialog">The dialog.</param>
    /// <param name="window">The window.</param>
    /// <param name="loaded">The load event.</param>
    /// <param name="closed">The closed event.</param>
    public SaveFileDialogWrapper(SaveFileDialog dialog, Window window, EventHandler loaded, EventHandler closed)
      : base(dialog, window, loaded, closed)
    {
      _Dialog = dialog;
    }

    #endregion
    #region Ctrl

    #region ISaveFileDialog implementation

    public bool CreatePrompt
    {
      get { return _Dialog.CreatePrompt; }
      set { _Dialog.CreatePrompt = value; }
    }
    public bool OverwritePrompt
    {
      get { return _Dialog.OverwritePrompt; }
      set { _Dialog.OverwritePrompt = value; }
    }

    #endregion

    #endregion
  }

  #endregion
}
