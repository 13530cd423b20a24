/*
 * Turns a requested workspace zoom into a zoom factor that accounts for the monitor's DPI scaling
 * and publishes it and its reciprocal as bindable properties. Setting DesiredWorkspaceZoom coerces
 * the value and recomputes; UpdateScaling recomputes with the current value. The work always runs
 * on the application's thread, and the factor falls back to 1.0 unless the Windows11StyleDefault
 * theme is active, a main window exists and a desired zoom is set.
 */
using System.Windows;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class WorkspaceScaling : UIViewModel, IUIWorkspaceScaling
    {
        private const    double              _DEFAULT_WORK_SPACE_ZOOM = 1.0;

        private readonly IDpiAccess          _DpiAccess;
        private readonly IUIApplicationWrapper _ApplicationWrapper;
        
        /// <summary>
        /// NaN means no zoom requested; CalculateZoomFactor then uses the default factor.
        /// </summary>
        private double _DesiredWorkspaceZoom                          = double.NaN;
        /// <summary>
        /// Starts at 1.0 so ReverseZoomFactor is 1 before any calculation.
        /// </summary>
        private double _CalculatedCalculatedZoomFactor                = 1.0;

        public WorkspaceScaling()
        {
            _ApplicationWrapper   = new UIApplicationWrapper();
            _DpiAccess            = new DpiAccess();
        }

        internal WorkspaceScaling(IUIApplicationWrapper applicationWrapper, IDpiAccess dpiAccess)
        {
            _ApplicationWrapper = applicationWrapper;
            _DpiAccess          = dpiAccess;
        }

        /// <inheritdoc />
        public void UpdateScaling()
        {
            ProcessWorkSpaceZoom();
        }

        private static double CoerceDesiredWorkspaceZoom(double desiredWorkspaceZoom)
        {
            // NaN passes through as "unset"; zero, negative and infinite values become 1.0.
            if (!double.IsNaN(desiredWorkspaceZoom))
            {
                desiredWorkspaceZoom      = desiredWorkspaceZoom > 0 && !double.IsInfinity(desiredWorkspaceZoom)
                                                ? desiredWorkspaceZoom
                                                : _DEFAULT_WORK_SPACE_ZOOM;
            }

            return desiredWorkspaceZoom;
        }

        private void ProcessWorkSpaceZoom()
        {
            if (!_ApplicationWrapper.CheckAccess())
            {
                // Off the UI thread the calculation is queued and this call returns, so the
                // property changes later.
                _ApplicationWrapper.BeginInvoke(ProcessWorkSpaceZoom);
                return;
            }
            
            if (_ApplicationWrapper.ActiveThemeType!= EUITheme.Windows11StyleDefault || _ApplicationWrapper.MainWindow==null)
            {
                // Workspace scaling is only valid for the default theme and when window is instantiated
                CalculatedZoomFactor = _DEFAULT_WORK_SPACE_ZOOM;
            }
            else
            {
                CalculateZoomFactor();
            }
        }

        private void CalculateZoomFactor()
        {
            Window           window = _ApplicationWrapper.MainWindow;
            DpiScale         dpi                     = _DpiAccess.GetDpi(window);

            if(!double.IsNaN(DesiredWorkspaceZoom))
            {
                CalculatedZoomFactor      = FitWorkspaceZoomToWindowsScaling(dpi.DpiScaleX);
            }
            else
            {
                CalculatedZoomFactor      = _DEFAULT_WORK_SPACE_ZOOM;
            }
        }

        private double FitWorkspaceZoomToWindowsScaling(double dpiX)
        {
            // Example: desired 1.5 at DPI scale 1.25 gives (1.5 + 0.25) / 1.25 = 1.4; desired 1.0
            // always gives 1.0.
            return (DesiredWorkspaceZoom + (dpiX - 1d)) / (dpiX);
        }

        /// <inheritdoc />
        public double DesiredWorkspaceZoom
        {
            get => _DesiredWorkspaceZoom; 
            set
            {
                // Scale workspace
                _DesiredWorkspaceZoom         = CoerceDesiredWorkspaceZoom(value);
                ProcessWorkSpaceZoom();
            }
        }

        /// <inheritdoc />
        public double CalculatedZoomFactor 
        { 
            get => _CalculatedCalculatedZoomFactor; 
            private set
            {
                // ReverseZoomFactor is derived, so its change notice is raised only when
                // SetProperty reports a new value.
                if (SetProperty(ref _CalculatedCalculatedZoomFactor, value))
                {
                    OnPropertyChanged(nameof(ReverseZoomFactor));
                }
            }
        }

        /// <inheritdoc />
        public double ReverseZoomFactor => 1.0 / CalculatedZoomFactor;
    }
}
