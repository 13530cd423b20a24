/*
 * Wraps a dialog view model so it can be shown as a non-modal window through the dialog service
 * taken from the suite dialog service, and records a typed result. Each show resets the result and
 * its flag, so IsResultSet is true only when Result was assigned after the latest show.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <inheritdoc cref="Zenlelio.WELVIREL.Suite.Common.ISuiteNonModalDialog{TResult}"/>
[ExcludeFromCodeCoverage]
internal class SuiteNonModalDialogViewModel<TResult> : DialogViewModel, ISuiteNonModalDialog<TResult>
{
	private readonly IDialogService _DialogService;
	private TResult _Result;

	/// <summary>
	///     Initializes a new instance of the <see cref="SuiteNonModalDialogViewModel{TResult}" /> class.
	/// </summary>
	protected SuiteNonModalDialogViewModel(ISuiteDialogServiceExContract suiteDialogService)
	{
		// A null suiteDialogService and a service whose DialogService is null both end in the same
		// ArgumentNullException.
		IDialogService? dialogService = suiteDialogService?.DialogService;
		if(dialogService is null)
		{
			throw new ArgumentNullException(nameof(suiteDialogService));
		}
		_DialogService = dialogService;
	}

	void ISuiteNonModalDialog<TResult>.Show()
	{
		_Result = default!;
		IsResultSet = false;
		_DialogService.ShowCustomWindow(this);
	}

	void ISuiteNonModalDialog<TResult>.ShowInParallelThread()
	{
		_Result = default!;
		IsResultSet = false;
		_DialogService.ShowCustomWindow(this, true);
	}

	/// <inheritdoc cref="ISuiteDialogWithResult{TResult}.Result"/>
	public TResult Result
	{
		get => _Result;
		protected set
		{
			// Setting the flag here means even an assigned default value, such as false for bool,
			// counts as a set result.
			IsResultSet = true;
			_Result = value;
		}
	}

	/// <inheritdoc cref="ISuiteDialogWithResult{TResult}.IsResultSet"/>
	public bool IsResultSet { get; private set; }

	/// <inheritdoc />
	public override bool ActivateMainWindowOnClose => true;

	void ISuiteNonModalDialog<TResult>.Close() => Close();
}
