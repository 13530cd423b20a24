/*
 * Gives suite dialogs a common view model. The hosting dialog service injects show, hide, activate
 * and close delegates through the explicit IDialogViewModel setters, and the public methods call
 * them, doing nothing or returning false while they are unset. Host lifecycle callbacks go to
 * protected virtual hooks, and the display properties default to null or false for subclasses to
 * override. SuiteModalDialogViewModel<TResult> adds a modal run that clears the result, shows
 * itself through IDialogService.ShowCustomDialog and returns whatever Result a subclass set.
 */
#region - Using Directives -

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;

#endregion - Using Directives -

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ExcludeFromCodeCoverage]
internal abstract class SuiteDialogViewModel : ValidationViewModel, IDialogButtonViewModel, IDialogAutomationViewModel, IDialogViewModel, ISuiteDialogServiceDependency
{
	#region Private Fields

	/// <summary>
	/// Set only through the explicit IDialogViewModel properties; until then Show returns false and
	/// the other calls are no-ops.
	/// </summary>
	private Action _Show;
	private Action _Hide;
	private Func<bool> _Activate;
	private Action _Close;

	private bool _IsDimmed;

	#endregion Private Fields

	#region Constructor

	protected SuiteDialogViewModel()
	{

	}

	#endregion Constructor

	#region IDialogViewModel Members

	public bool Show()
	{
		if (_Show is null)
		{
			return false;
		}

		_Show();
		return true;
	}

	public void Hide()
	{
		_Hide?.Invoke();
	}

	public bool Activate()
	{
		// Comparing with true maps a missing delegate (null) to false.
		return _Activate?.Invoke() == true;
	}

	public void Close()
	{
		_Close?.Invoke();
	}

	protected virtual void OnActivated()
	{

	}

	protected virtual void OnDeactivated()
	{

	}

	protected virtual void OnClosed()
	{

	}

	/// <summary>
	/// Defaults to true; a subclass can return false, and the host receives that value through
	/// IDialogViewModel.OnClosing.
	/// </summary>
	protected virtual bool OnClosing()
	{
		return true;
	}

	/// <summary>
	/// Explicit implementations keep the host callbacks off the public surface, while the protected
	/// virtual hooks let subclasses react to them.
	/// </summary>
	void IDialogViewModel.OnActivated()
	{
		OnActivated();
	}

	void IDialogViewModel.OnDeactivated()
	{
		OnDeactivated();
	}

	void IDialogViewModel.OnClosed()
	{
		OnClosed();
	}

	bool IDialogViewModel.OnClosing()
	{
		return OnClosing();
	}

	#endregion IDialogViewModel Members

	#region Public Properties

	public virtual Enum CaptionIcon
	{
		get
		{
			return null;
		}
	}

	public virtual string Caption
	{
		get
		{
			return null;
		}
	}

	public virtual bool IsDragMoveAllowed
	{
		get
		{
			return false;
		}
	}

	public virtual string AutomationId
	{
		get
		{
			return null;
		}
	}

	public virtual IList<IUIDialogButton> Buttons
	{
		get
		{
			return null;
		}
	}

	public virtual bool ActivateMainWindowOnClose
	{
		get
		{
			return false;
		}
	}

	public virtual IEnumerable<IUIToolBarItem> ToolBarItems
	{
		get
		{
			return null;
		}
	}

	public virtual bool IsDimmed
	{
		get => _IsDimmed;
		// Only subclasses can change the value.
		protected set => SetProperty(ref _IsDimmed, value);
	}

	/// <summary>
	/// The delegate setters are write-only and reachable only through IDialogViewModel.
	/// </summary>
	Action IDialogViewModel.Show
	{
		set
		{
			_Show = value;
		}
	}

	Action IDialogViewModel.Hide
	{
		set
		{
			_Hide = value;
		}
	}

	Func<bool> IDialogViewModel.Activate
	{
		set
		{
			_Activate = value;
		}
	}

	Action IDialogViewModel.Close
	{
		set
		{
			_Close = value;
		}
	}

	#endregion Public Properties
}

[ExcludeFromCodeCoverage]
internal class SuiteModalDialogViewModel<TResult> : SuiteDialogViewModel, ISuiteModalDialog<TResult>
{
	#region - Private Fields -

	private readonly IDialogService _DialogService;
	private TResult _Result;

	#endregion - Private Fields -

	#region - Constructor -

	protected SuiteModalDialogViewModel(ISuiteDialogServiceExContract suiteDialogService)
	{
		// DialogService is read once, here, so it must already be set on the suite service; a null
		// service and an unset DialogService both throw ArgumentNullException naming
		// suiteDialogService.
		if ((_DialogService = suiteDialogService?.DialogService) is null)
		{
			throw new ArgumentNullException(nameof(suiteDialogService));
		}
	}

	#endregion - Constructor -

	#region - ISuiteModalDialog<TResult> Members -

	protected virtual void OnShowModal()
	{

	}

	TResult ISuiteModalDialog<TResult>.ShowModal()
	{
		// The hook runs before the reset, so a Result set inside OnShowModal is discarded again.
		OnShowModal();

		_Result = default;
		IsResultSet = false;
		// Result is read once ShowCustomDialog returns. If no subclass code set it, the caller
		// gets default(TResult), for example false for bool, and IsResultSet stays false.
		_DialogService.ShowCustomDialog(this);
		return Result;
	}

	#endregion - ISuiteModalDialog<TResult> Members -

	#region - ISuiteDialogWithResult<TResult> Members -

	public TResult Result
	{
		get => _Result;
		// Assigning Result, even the default value, marks IsResultSet, so callers can tell "set to
		// false" apart from "never set".
		protected set
		{
			IsResultSet = true;
			_Result = value;
		}
	}

	public bool IsResultSet { get; private set; }

	#endregion - ISuiteDialogWithResult<TResult> Members -
}
