/*
 * Runs the WiX bundle either through the WPF wizard or, for any display mode other than Full,
 * without UI by chaining detect, plan and apply through engine events. Run creates the shared
 * setup model, starts one of the two paths, then blocks in the WPF dispatcher loop until something
 * calls InvokeShutdown on the model's dispatcher. After that it quits the engine with the model's
 * ExitCode. In silent mode the event handlers set that code from the detect, plan, error or apply
 * results and then end the loop; in UI mode, closing the wizard window ends it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers;
using Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Views;
using Zenlelio.WELVIREL.UI.Windows;
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Suite specific bootstrapper implementation
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SuiteSetupBootstrapper : SuiteSetupBootstrapperBase
    {
        /// <summary>
        /// Set at the start of Run. Every handler dereferences it with the null-forgiving operator
        /// and assumes Run has already set it.
        /// </summary>
        private ISuiteSetupModel? _Model;

        /// <inheritdoc />
        protected override void Run()
        {
            Log($"Creating setup model");
            _Model = CreateSetupModel();

            if (IsSilentMode())
            {
                Log($"Running in silent (no UI) mode");
                RunSilent();
            }
            else
            {
                Log($"Running in full UI mode");
                RunWithUI();
            }

            Log($"Run dispatcher");
            // Blocks here until InvokeShutdown is called on the model's dispatcher, which
            // CreateSetupModel captured on this same thread.
            Dispatcher.Run();

            Log($"Run dispatcher completed, quitting WIX Engine. ExitCode: {_Model!.ExitCode}");
            engine?.Quit(_Model!.ExitCode);
        }

        private void RunWithUI()
        {
            Log($"Creating wizard main view");
            WizardMainView view = InitializeWizardMainView(_Model!);
            // EnsureHandle creates the native window handle without showing the window, so the
            // model holds a valid handle before detection starts.
            _Model!.MainWindowHandle = new WindowInteropHelper(view).EnsureHandle();

            Log($"Start setup detection");
            engine?.Detect();

            Log($"Show WizardMainView");
            view.Show();
        }

        private void RunSilent()
        {
            Log($"Creating dummy window");
            // This window is never shown; it exists only to give engine.Apply a window handle.
            var window = new Window();
            _Model!.MainWindowHandle = new WindowInteropHelper(window).EnsureHandle();

            // Handlers are attached before Detect so that detect completion starts planning, plan
            // completion starts apply, and apply completion ends the dispatcher loop.
            DetectComplete += OnDetectComplete;
            PlanComplete += OnPlanComplete;
            ApplyBegin += OnApplyBegin;
            ApplyComplete += OnApplyComplete;
            Error += OnError;

            Log($"Start setup detection");
            engine!.Detect();
        }

        private bool IsSilentMode()
        {
            // Every display mode except Full counts as silent, so passive runs also skip the
            // wizard.
            return _BootstrapperCommand.Display != Display.Full;
        }

        private WizardMainView InitializeWizardMainView(ISuiteSetupModel model)
        {
            // The theme reaches the wizard through the application resources, as in the main
            // program (app.cs); with no Application yet, ApplicationResources makes one whose
            // resources it is. That has to happen before the window is made, since the UIWindow
            // constructor looks its style up there.
            _ = ApplicationResources.Instance;

            WizardMainView mainWizardView = new WizardMainView();
            WizardViewModel mainViewModel = new WizardViewModel(model, new DialogService(mainWizardView), _SetupVariableService);
            mainWizardView.DataContext = mainViewModel;
            // Closing the wizard ends the dispatcher loop in Run, which then quits the engine.
            mainWizardView.Closed += (_, _) => model.Dispatcher.InvokeShutdown();
            return mainWizardView;
        }

        /// <inheritdoc />
        protected override void OnShutdown(ShutdownEventArgs args)
        {
            Log($"{nameof(OnShutdown)}, Action: {args.Action}, HResult: {args.HResult}");
            base.OnShutdown(args);
        }

        private void OnApplyBegin(object? sender, ApplyBeginEventArgs e)
        {
            // Runs before any change is applied. A non-success result cancels the apply and
            // reports that result as the HResult.
            int result = SuiteProcessKiller.KillProcess();
            if (result != SuiteProcessKiller.SUCCESS)
            {
                e.Cancel = true;
                e.HResult = result;
            }
        }

        private void OnError(object? sender, ErrorEventArgs e)
        {
            Log($"Executing {nameof(OnError)} ErrorCode: {e.ErrorCode}, ErrorType: {e.ErrorType}, ErrorMessage: {e.ErrorMessage}, Data: {e.Data} Result: {e.HResult}");
            // Records the engine's error code. If ApplyComplete follows, its status overwrites
            // this value.
            _Model!.ExitCode = e.ErrorCode;
        }

        private void OnApplyComplete(object? sender, ApplyCompleteEventArgs e)
        {
            Log($"Executing {nameof(OnApplyComplete)} with restart {e.Restart}, status {e.Status} and result {e.HResult}");
            _Model!.ExitCode = e.Status;
            _Model.Dispatcher.InvokeShutdown();
        }

        private void OnPlanComplete(object? sender, PlanCompleteEventArgs e)
        {
            Log($"Executing {nameof(OnPlanComplete)} with status {e.Status}, starting to apply");
            // On success, apply runs with the hidden window's handle. On failure, the plan status
            // becomes the exit code and the loop ends.
            if (ExitCodes.Succeeded(e.Status))
            {
                engine!.Apply(_Model!.MainWindowHandle);
            }
            else
            {
                _Model!.ExitCode = e.Status;
                _Model.Dispatcher.InvokeShutdown();
            }
        }

        private void OnDetectComplete(object? sender, DetectCompleteEventArgs e)
        {
            Log($"Executing {nameof(OnDetectComplete)} with status {e.Status}, start planning action {_BootstrapperCommand.Action}");
            // Plans the command's action, always at per-machine scope. A failed detection instead
            // becomes the exit code and ends the run.
            if (ExitCodes.Succeeded(e.Status))
            {
                // Planning install, update or uninstall action.
                engine!.Plan(_BootstrapperCommand.Action, BundleScope.PerMachine);
            }
            else
            {
                _Model!.ExitCode = e.Status;
                _Model.Dispatcher.InvokeShutdown();
            }
        }

        private void Log(string message)
        {
            engine?.Log(LogLevel.Standard, "[SuiteSetupBootstrapper]: " + message);
        }
    }
}
