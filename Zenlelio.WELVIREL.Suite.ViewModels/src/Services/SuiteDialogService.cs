/*
 * Hands out the suite's dialogs through three MEF export contracts. Most factory methods require
 * DialogService to be set first. They then either delegate to that underlying service or resolve a
 * contracted view model from the component model, passing constructor values through an
 * AddLazyParameter chain. The DialogService setter accepts one non-null value. It then scans every
 * loaded assembly for interfaces that are or inherit ISuiteDialogServiceDependency, creates a view
 * model for each, and registers a DataTemplate for each view model's runtime type in the
 * application's common resources. The nested dialog classes build their own hidden window and
 * private DialogService, so splash screens and standalone message boxes work without the shared
 * one.
 */
#region - Using Directives -

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions;

#endregion - Using Directives -

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ExcludeFromCodeCoverage]
[Export(typeof(ISuiteDialogServiceContract))]
[Export(typeof(ISuiteDialogServiceExContract))]
[Export(typeof(ISuiteMessageBoxDialogServiceContract))]
internal sealed class SuiteDialogService : ISuiteDialogServiceExContract, ISuiteMessageBoxDialogServiceContract
{
	#region Private Fields

	private readonly ISimpleComponentModelServiceExContract _SimpleComponentModelServiceEx;
	private readonly IApplicationServiceContract _ApplicationService;
	/// <summary>
	/// Not readonly because the DialogService property setter assigns it after construction. While
	/// it is null, every guarded factory throws InvalidOperationException.
	/// </summary>
	private IDialogService _DialogService;
	private readonly Microsoft.Extensions.Logging.ILogger<SuiteDialogService> _Logger;

	#endregion Private Fields

	#region Constructor

	/// <summary>
	/// MEF supplies only these three dependencies; DialogService is not imported and must be
	/// assigned separately before the guarded factories can be used.
	/// </summary>
	[ImportingConstructor]
	public SuiteDialogService
	(
		[Import] ISimpleComponentModelServiceExContract simpleComponentModelServiceEx,
		[Import] IApplicationServiceContract applicationService,
		[Import] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory
	)
	{
		_SimpleComponentModelServiceEx = simpleComponentModelServiceEx;
		_ApplicationService = applicationService;
		_Logger = loggerFactory.CreateLogger<SuiteDialogService>();
		_Logger.LogTrace("ViewModel is created");
	}

	#endregion Constructor

	#region Public Methods

	public EUIMessageBoxResult ShowUIMessageBox(string instruction, string text, EUIMessageBoxButton button, EUIMessageBoxIcon icon)
	{
		// The null-conditional turns the enum result into a nullable value, so the throw fires
		// only when DialogService is unset; any real result, NONE included, passes through.
		return DialogService?.ShowUIMessageBox(instruction, text, button, icon) ?? throw new InvalidOperationException(nameof(DialogService));
	}

	public IUIMessageBox CreateUIMessageBox()
	{
		// Same guard as the other factories: an unset DialogService yields an
		// InvalidOperationException carrying the property name rather than a
		// NullReferenceException.
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: DialogService.CreateUIMessageBox();
	}

	public IMessageBoxDialog CreateUIMessageBoxStandalone()
	{
		// Unguarded: each call builds a new hidden host window with its own private DialogService,
		// and the caller's Dispose is what closes that window.
		return new MessageBoxDialog();
	}

	public IFolderBrowserDialog CreateFolderBrowserDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: DialogService.CreateFolderBrowserDialog();
	}

	public IOpenFileDialog CreateOpenFileDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: DialogService.CreateOpenFileDialog();
	}

	public ISaveFileDialog CreateSaveFileDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: DialogService.CreateSaveFileDialog();
	}

	public IUIProgressIndicator CreateUIProgressIndicator()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: DialogService.CreateUIProgressIndicator();
	}

	public ISplashScreenDialog CreateSplashScreenDialog()
	{
		// Unguarded, so a splash screen can be created before DialogService is set; with no
		// header, the splash shows the application name.
		return new SplashScreenDialog(_ApplicationService);
	}

	public ISplashScreenDialog CreateStartApplicationSplashScreenDialog()
	{
		// The localized initializing text, looked up with CurrentCulture, replaces the default
		// header that would otherwise be the application name.
		string initializingSuiteText = ResourcesLocalization.Localize(new ResourcesLocalizationData(LocalizationKey.TextInitializingSuite), CultureInfo.CurrentCulture);
		return new SplashScreenDialog(_ApplicationService, initializingSuiteText);
	}

	public IDataAcquisitionDialog CreateDataAcquisitionDialog()
	{
		// DialogService is only checked here, never used: the dialog is resolved by contract from
		// the component model, and the check makes it fail early like the other factories.
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<IDataAcquisitionDialogUiContract>();
	}

	public ILicenseDialog CreateLicenseDialog(LicenseWizardMode mode)
	{
		// Values queued with AddLazyParameter carry no names and are handed over when
		// LazyInitialize runs, so the order of the calls must stay as it is.
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<ILicenseDialogUiContract>()
											.AddLazyParameter(mode)
											.LazyInitialize();
	}

	public ILicenseDialog CreateRevokeLicenseDialog(LicenseWizardMode mode, string activationId, string productEntitlementId)
	{
		// Queued in the order mode, activation id, product entitlement id; the two strings are
		// passed on without any null or blank check.
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IRevokeLicenseDialogUiContract>()
											.AddLazyParameter(mode)
											.AddLazyParameter(activationId)
											.AddLazyParameter(productEntitlementId)
											.LazyInitialize();
	}

	public ILicenseDialog CreateAutomaticLicenseDialog(string automaticActivationId)
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IAutomaticLicenseDialogUiContract>()
											.AddLazyParameter(automaticActivationId)
											.LazyInitialize();
	}

	public ISuiteModalDialog<bool> CreateOnlinePortalUpdateLicenseDialog(string url)
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IOnlinePortalUpdateLicenseDialogUiContract>()
											.AddLazyParameter(url)
											.LazyInitialize();
	}

	public ISuiteModalDialog<bool> CreateOfflinePortalUpdateLicenseDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<IOfflinePortalUpdateLicenseDialogUiContract>();
	}

	public ISuiteModalDialog<bool> CreateOnlineWibuUpdateLicenseDialog(string url)
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IOnlineWibuUpdateLicenseDialogUiContract>()
											.AddLazyParameter(url)
											.LazyInitialize();
	}

	public ISuiteModalDialog<bool> CreateOfflineWibuUpdateLicenseDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<IOfflineWibuUpdateLicenseDialogUiContract>();
	}

	public ISuiteModalDialog<bool> CreateExportLicenseUsageDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<IExportLicenseUsageDialogUiContract>();
	}

	public ISuiteModalDialog<bool> CreateLicenseUsageOptionsDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<ILicenseUsageOptionsDialogUiContract>();
	}

	public ICollectSupportDataDialog CreateCollectSupportDataDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<ICollectSupportDataDialogUiContract>();
	}

	public IConfigurationDialog CreateConfigurationDialog(ConfigurationDialogMode dialogMode, string softwareName, string majorVersion, string configurationId)
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IConfigurationDialogUiContract>()
											.AddLazyParameter(dialogMode)
											.AddLazyParameter(softwareName)
											.AddLazyParameter(majorVersion)
											.AddLazyParameter(configurationId)
											.LazyInitialize();
	}

	public IRetryExportDialog CreateRetryExportDialog(string exportDirectory)
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IRetryExportDialogUiContract>()
											.AddLazyParameter(exportDirectory)
											.LazyInitialize();
	}

	public IGetLicenseDialog CreateGetLicenseDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<IGetLicenseDialogUiContract>();
	}

	public ILicenseKeysDialog CreateLicenseKeysDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<ILicenseKeysDialogUiContract>();
	}

	public ICreateShortcutDialog CreateShortcutDialog(string productId, string productName, string productMajorVersion, string productDisplayMajorVersion, string pathToExecutable)
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<ICreateShortcutDialogUiContract>()
											.AddLazyParameter(productId)
											.AddLazyParameter(productName)
											.AddLazyParameter(productMajorVersion)
											.AddLazyParameter(productDisplayMajorVersion)
											.AddLazyParameter(pathToExecutable)
											.LazyInitialize();
	}

	public IAboutShortcutDialog CreateAboutShortcutDialog()
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModel<IAboutShortcutDialogUiContract>();
	}

	/// <summary>
	/// Open mode pads the four trailing slots with empty strings, so the argument list has the same
	/// shape as in edit mode: path, mode, software name, major version, id, display name.
	/// </summary>
	public IOpenProjectFileDialog CreateOpenProjectFileDialog(string projectFilePath)
	{
		return DialogService is null
			? throw new InvalidOperationException(nameof(DialogService))
			: _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IOpenProjectFileDialogUiContract>()
											.AddLazyParameter(projectFilePath)
											.AddLazyParameter(OpenProjectFileDialogMode.Open)
											.AddLazyParameter(string.Empty)
											.AddLazyParameter(string.Empty)
											.AddLazyParameter(string.Empty)
											.AddLazyParameter(string.Empty)
											.LazyInitialize();
	}

	public IOpenProjectFileDialog CreateEditProjectFileAssociationDialog(string projectFilePath, string softwareName, string majorVersion, string id, string displayName)
	{
		// Checked before the arguments, so an unset DialogService is reported even when the
		// arguments are blank too.
		if (DialogService is null)
		{
			throw new InvalidOperationException(nameof(DialogService));
		}

		// Throws ArgumentNullException for null and ArgumentException for an empty or
		// whitespace-only value, naming the offending parameter.
		ArgumentException.ThrowIfNullOrWhiteSpace(projectFilePath);
		ArgumentException.ThrowIfNullOrWhiteSpace(softwareName);
		ArgumentException.ThrowIfNullOrWhiteSpace(majorVersion);
		ArgumentException.ThrowIfNullOrWhiteSpace(id);
		ArgumentException.ThrowIfNullOrWhiteSpace(displayName);

		return _SimpleComponentModelServiceEx.GetContractedViewModelLazyInitialize<IOpenProjectFileDialogUiContract>()
										 .AddLazyParameter(projectFilePath)
										 .AddLazyParameter(OpenProjectFileDialogMode.Edit)
										 .AddLazyParameter(softwareName)
										 .AddLazyParameter(majorVersion)
										 .AddLazyParameter(id)
										 .AddLazyParameter(displayName)
										 .LazyInitialize();
	}

	#endregion Public Methods

	#region Public Properties

	public IDialogService DialogService
	{
		get => _DialogService;
		set
		{
			// Set-once rule: assigning null, or assigning any value, even the same instance, once
			// the field is set, goes to the throw below.
			if (_DialogService is null && value is not null)
			{
				// Stored before the scan, so a view model created during the scan that reads
				// DialogService through this service finds it set. If the scan throws, the field
				// stays set and any later assignment is rejected.
				_DialogService = value;

				#region - Dialogs with VM implementation -

				// Holds the created view model instances, not the interface types. ToList forces
				// every creation to happen inside this setter, one wait/release pair per instance.
				List<object> contract =
					AppDomain.CurrentDomain.GetAssemblies()
										   .SelectMany(assembly =>
										   {
											   try
											   {
												   // When some types fail to load, GetTypes throws
												   // ReflectionTypeLoadException; its Types array has
												   // null entries for those, so only the loadable types
												   // are kept.
												   return assembly.GetTypes();
											   }
											   catch (ReflectionTypeLoadException ex)
											   {
												   return ex.Types.Where(t => t is not null).ToArray();
											   }
										   })
										   .Where(type =>
										   {
											   // Only interfaces without
											   // ExcludeFromUIContractsAttribute can pass; classes
											   // that implement the dependency interface, such as
											   // SuiteDialogViewModel, are never picked here.
											   if (!type.IsInterface ||
													ExcludeFromUIContractsAttribute.GetFromType(type) is not null)
											   {
												   return false;
											   }

											   List<Type> types = [];
											   // For an interface, BaseType is null, so this loop
											   // runs once and collects the interface plus
											   // GetInterfaces, which lists every inherited
											   // interface. Example: IA : IB and IB :
											   // ISuiteDialogServiceDependency gives {IA, IB,
											   // ISuiteDialogServiceDependency}, so IA matches.
											   // ISuiteDialogServiceDependency itself also matches
											   // unless excluded.
											   for (Type t = type; t is not null; t = t.BaseType)
											   {
												   types.Add(t);
												   types.AddRange(t.GetInterfaces());
											   }

											   // The HashSet only removes duplicates; membership
											   // gives the same answer as a search of the list.
											   return new HashSet<Type>(types).Contains(typeof(ISuiteDialogServiceDependency));
										   })
										   .Select(contract =>
										   {
												// View model creation runs between the component
												// model's wait and release; the release runs even
												// if GetViewModel throws.
												_SimpleComponentModelServiceEx.WaitForSemaphore();
												object vm;
												try
												{
													// One view model per matching interface, resolved
													// through the helper's shared instance rather than
													// through _SimpleComponentModelServiceEx.
													vm = SimpleComponentModelHelper.Instance.GetViewModel(contract);
												}
												finally
												{
													_SimpleComponentModelServiceEx.ReleaseSemaphore();
												}

												return vm;
										   })
										   .ToList();

				// CommonResources is read only when at least one view model was created.
				if (contract.Count > 0)
				{
					IDictionary resourceDictionary = _ApplicationService.CommonResources;

					foreach (object item in contract)
					{
						// Keyed by the created object's runtime type, not by the interface,
						// because implicit DataTemplates match the concrete type of the displayed
						// data.
						AddDialogDataTemplate(resourceDictionary, item.GetType());
					}
				}

				#endregion - Dialogs with VM implementation -
			}
			else
			{
				throw new InvalidOperationException("DialogService property could be set only once.");
			}
		}
	}

	#endregion Public Properties

	#region Private Methods

	/// <summary>
	/// Builds in code the equivalent of a DataTemplate for the view model type whose visual tree is
	/// one ContentControl with Content bound through UIViewBinding.
	/// </summary>
	private static void AddDialogDataTemplate(IDictionary resourceDictionary, Type dialogVmType)
	{
		FrameworkElementFactory dialogContrFact = new FrameworkElementFactory(typeof(ContentControl));
		dialogContrFact.SetBinding(ContentControl.ContentProperty, new UIViewBinding());
		// A DataTemplateKey for the type is the key WPF uses to find an implicit template, so any
		// content presenter showing such a view model picks this template up without naming it.
		resourceDictionary.Add(new DataTemplateKey(dialogVmType), new DataTemplate { DataType = dialogVmType, VisualTree = dialogContrFact });
	}

	#endregion Private Methods

	/// <summary>
	/// Each instance owns one borderless host window and a DialogService built on it. Dispose
	/// releases the service first and then closes the window on its own dispatcher.
	/// </summary>
	[ExcludeFromCodeCoverage]
	private abstract class DialogBase : IDisposable
	{
		/// <summary>
		/// Default host window size; MessageBoxDialog shrinks it to 1 by 1.
		/// </summary>
		private const int _DIALOG_WINDOW_WIDTH = 200;
		private const int _DIALOG_WINDOW_HEIGHT = 200;

		protected Window _Window;
		protected DialogService _DialogService;

		protected DialogBase()
		{
			// Transparent, borderless, kept out of the taskbar and centred on screen; created on
			// the calling thread, so that thread's dispatcher owns it.
			_Window = new Window
			{
				Background = System.Windows.Media.Brushes.Transparent,
				AllowsTransparency = true,
				ShowInTaskbar = false,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				WindowStyle = WindowStyle.None,
				Width = _DIALOG_WINDOW_WIDTH,
				Height = _DIALOG_WINDOW_HEIGHT
			};
			// The window is passed to the private DialogService, which each subclass uses to
			// create its splash screen or message box.
			_DialogService = new DialogService(_Window);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The service is disposed and cleared before the window is closed.
				_DialogService?.Dispose();
				_DialogService = null;

				// Must close the dialog in the corresponding STA thread.
				if (_Window is not null)
				{
					// Dispatcher.Invoke is synchronous, so Dispose returns only after the window
					// has been closed on its thread.
					_Window.Dispatcher.Invoke(() => _Window.Close());
					_Window = null;
				}
			}
		}

		protected void ShowAndActivateWindow()
		{
			// Show and Activate run on the window's dispatcher; after Dispose, _Window is null and
			// nothing happens.
			_Window?.Dispatcher.Invoke(() =>
			{
				_Window.Show();
				_Window.Activate();
			});
		}
	}

	[ExcludeFromCodeCoverage]
	private sealed class SplashScreenDialog : DialogBase, ISplashScreenDialog
	{
		private IUISplashScreenEx _SplashScreen;

		public SplashScreenDialog(IApplicationServiceContract applicationService, string header = null)
		{
			ArgumentNullException.ThrowIfNull(applicationService);

			// The window starts hidden; ShowInParallelThread is what shows it.
			_Window.Visibility = Visibility.Hidden;
			_Window.Name = "HiddenSplashScreenWindow";

			_SplashScreen = _DialogService.CreateUISplashScreen();

			_SplashScreen.Icon = SuiteIcons.SplashScreenIcon;
			// A null header falls back to the application name; only the startup factory passes
			// one.
			_SplashScreen.Header = header ?? applicationService.Name;
			_SplashScreen.IsShowAnimation = true;
			_SplashScreen.IsUserCanClose = false;
			_SplashScreen.VersionText = string.Format(CultureInfo.CurrentUICulture, Texts.About_Version_WithNumber, applicationService.ProductVersion);
			_SplashScreen.CopyrightText = string.Format(CultureInfo.CurrentUICulture, Texts.About_Copyright, applicationService.CreationDate.Year);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			// The splash screen is closed before the base class disposes the service and closes
			// the host window.
			_SplashScreen.Close();
			_SplashScreen = null;

			base.Dispose(true);
		}

		public void ShowInParallelThread()
		{
			// After Dispose _SplashScreen is null, so this does nothing.
			if (_SplashScreen is not null)
			{
				// The host window is shown and activated first, then the splash screen is started
				// on its own thread.
				ShowAndActivateWindow();
				_SplashScreen.ShowInParallelThread();
			}
		}

		public void SetMessage(string message)
		{
			_SplashScreen.Message = message;
		}

		/// <summary>
		/// Closes only the splash screen; the host window stays until Dispose.
		/// </summary>
		public void Close()
		{
			_SplashScreen?.Close();
		}
	}

	[ExcludeFromCodeCoverage]
	private sealed class MessageBoxDialog : DialogBase, IMessageBoxDialog
	{
		private IUIMessageBox _MessageBox;

		public MessageBoxDialog()
		{
			// Without background and only 1 by 1, the host window is practically invisible while
			// it holds the message box.
			_Window.Background = null;
			_Window.ShowInTaskbar = false;
			_Window.Width = 1;
			_Window.Height = 1;
			_Window.Name = "HiddenMessageBoxWindow";

			_MessageBox = _DialogService.CreateUIMessageBox();
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}

			// A box still without an answer (NONE) is closed with CLOSE; an answered box keeps its
			// result.
			if (_MessageBox.Result is EUIMessageBoxResult.NONE)
			{
				_MessageBox.Close(EUIMessageBoxResult.CLOSE);
			}
			_MessageBox = null;

			base.Dispose(true);
		}

		public void ShowDialog()
		{
			// The host window is shown and activated before the message box is shown.
			ShowAndActivateWindow();
			_MessageBox?.ShowDialog();
		}

		public void AddButton(IUIMessageBoxButton button)
		{
			_MessageBox.Buttons.Add(button);
		}

		public string Instruction
		{
			set
			{
				_MessageBox.Instruction = value;
			}
		}

		public string Text
		{
			set
			{
				_MessageBox.Text = value;
			}
		}

		public EUIMessageBoxIcon Icon
		{
			set
			{
				_MessageBox.Icon = value;
			}
		}

		public string QuestionText
		{
			set
			{
				_MessageBox.QuestionText = value;
			}
		}

		/// <summary>
		/// Reads through to the wrapped message box; it stays NONE until the box has an answer.
		/// </summary>
		public EUIMessageBoxResult Result { get => _MessageBox.Result; }
	}
}
