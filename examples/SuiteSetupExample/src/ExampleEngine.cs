using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WixToolset.BootstrapperApplicationApi;

namespace SuiteSetupExample
{
    /// <summary>
    /// The engine's part: holds the bundle variables and, on its own thread as the engine does,
    /// sends detect, plan and apply messages to the bootstrapper application in the engine's order.
    /// Nothing is installed.
    /// </summary>
    internal sealed class ExampleEngine : IEngine
    {
        private static readonly string[] _Packages = { "WebView2", "CodeMeter", "Suite" };
        private const int _ERROR_INSTALL_USEREXIT = unchecked((int)0x80070642);

        private readonly IBootstrapperApplication _Application;
        private readonly Dictionary<string, string> _Variables = new(StringComparer.OrdinalIgnoreCase)
        {
            // "2" marks a variable the command line did not set; the bundle's update source starts empty.
            ["CREATE_DESKTOP_SHORTCUT"] = "2",
            ["INSTALL_CODEMETER"] = "2",
            ["INSTALL_UPDATE_SERVICE"] = "2",
            ["USE_OLD_FILEVERIFICATION"] = "2",
            ["UPDATE_SERVER"] = string.Empty,
            ["WixBundleVersion"] = "1.0.0.0",
        };
        private readonly RegistrationType _Registration;
        private LaunchAction _PlannedAction;

        public ExampleEngine(IBootstrapperApplication application, LaunchAction action)
        {
            _Application = application;
            // Repair and uninstall are run on an installed bundle, which detect reports as registered.
            _Registration = action is LaunchAction.Repair or LaunchAction.Uninstall ? RegistrationType.Full : RegistrationType.None;
        }

        public int ExitCode { get; private set; }

        public bool ContainsVariable(string name) => _Variables.ContainsKey(name);

        public string GetVariableString(string name) => _Variables.TryGetValue(name, out var value) ? value : string.Empty;

        public long GetVariableNumeric(string name) => long.TryParse(GetVariableString(name), out var value) ? value : 0;

        public string GetVariableVersion(string name) => GetVariableString(name);

        public void SetVariableString(string name, string value, bool formatted)
        {
            Console.WriteLine($"engine: {name} = '{value}'");
            _Variables[name] = value;
        }

        public int CompareVersions(string version1, string version2) => Version.Parse(version1).CompareTo(Version.Parse(version2));

        public void Detect() => Task.Run(() =>
        {
            Console.WriteLine("engine: detect");
            _Application.OnDetectBegin(new DetectBeginEventArgs(false, _Registration, _Packages.Length, false));
            foreach (var package in _Packages)
            {
                _Application.OnDetectPackageComplete(new DetectPackageCompleteEventArgs(package, 0, PackageState.Absent));
            }
            _Application.OnDetectComplete(new DetectCompleteEventArgs(0));
        });

        public void Plan(LaunchAction action, BundleScope plannedScope) => Task.Run(() =>
        {
            Console.WriteLine($"engine: plan {action} ({plannedScope})");
            _PlannedAction = action;
            _Application.OnPlanComplete(new PlanCompleteEventArgs(0));
        });

        public void Apply(IntPtr hwndParent) => Task.Run(() =>
        {
            Console.WriteLine($"engine: apply {_PlannedAction}");
            var begin = new ApplyBeginEventArgs(false);
            _Application.OnApplyBegin(begin);
            if (begin.Cancel)
            {
                Console.WriteLine("engine: apply cancelled by the bootstrapper application");
                _Application.OnApplyComplete(new ApplyCompleteEventArgs(begin.HResult != 0 ? begin.HResult : _ERROR_INSTALL_USEREXIT, ApplyRestart.None));
                return;
            }

            var state = _PlannedAction == LaunchAction.Uninstall ? ActionState.Uninstall
                : _PlannedAction == LaunchAction.Repair ? ActionState.Repair : ActionState.Install;
            for (int i = 0; i < _Packages.Length; i++)
            {
                Console.WriteLine($"engine: {state} package {_Packages[i]}");
                _Application.OnExecutePackageBegin(new ExecutePackageBeginEventArgs(_Packages[i], true, state, false));
                var progress = new ProgressEventArgs(100, (i + 1) * 100 / _Packages.Length, false);
                _Application.OnProgress(progress);
                _Application.OnExecutePackageComplete(new ExecutePackageCompleteEventArgs(_Packages[i], progress.Cancel ? _ERROR_INSTALL_USEREXIT : 0, ApplyRestart.None, BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION.None));
                if (progress.Cancel)
                {
                    _Application.OnApplyComplete(new ApplyCompleteEventArgs(_ERROR_INSTALL_USEREXIT, ApplyRestart.None));
                    return;
                }
            }
            _Application.OnApplyComplete(new ApplyCompleteEventArgs(0, ApplyRestart.None));
        });

        public void Quit(int exitCode)
        {
            Console.WriteLine($"engine: quit with {exitCode}");
            ExitCode = exitCode;
        }

        public void Log(LogLevel level, string message) => Console.WriteLine($"log {level}: {message}");
    }
}
