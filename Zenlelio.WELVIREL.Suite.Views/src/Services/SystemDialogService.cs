/*
 * Wraps the Windows shell icon picker and is exported under both system dialog contracts.
 * OpenIconPickerDialog shows the native dialog, owned by the active window or else by the window
 * given to Initialize. It then extracts the chosen icon as a WPF bitmap. Initialize must therefore
 * run before any picker call made while no window is active.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [Export(typeof(ISystemDialogServiceContract))]
    [Export(typeof(ISystemDialogServiceExContract))]
    [ExcludeFromCodeCoverage(Justification = "Too basic system wrapper class.")]
    internal class SystemDialogService : ISystemDialogServiceExContract
    {
        private const int _MAX_PATH = 260;

        private readonly IEnvironmentServiceContract _EnvironmentService;

        /// <summary>
        /// Handle of the first window passed to Initialize; later calls keep this value and do not
        /// replace it.
        /// </summary>
        private nint? _MainWindowHandle;


        #region Imports


        [DllImport("shell32.dll", EntryPoint = "PickIconDlg", CharSet = CharSet.Unicode)]
        private static extern int PickIconDlg(IntPtr hwndOwner, StringBuilder lpstrFile, int nMaxFile, ref int lpdwIconIndex);

        [DllImport("shell32.dll", EntryPoint = "ExtractIconEx", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string szFileName, int nIconIndex, [Out] IntPtr[] phiconLarge, [Out] IntPtr[] phiconSmall, uint nIcons);

        [DllImport("user32.dll", EntryPoint = "DestroyIcon", CharSet = CharSet.Unicode)]
        private static extern bool DestroyIcon(IntPtr handle);


        #endregion Imports


        [ImportingConstructor]
        public SystemDialogService([Import] IEnvironmentServiceContract environmentService)
        {
            _EnvironmentService = environmentService;
        }


        private nint WindowHandle
        {
            get 
            {
                // Prefers the application window that is currently active as the dialog owner;
                // otherwise it falls back to the stored handle, whose Value throws
                // InvalidOperationException if Initialize never ran.
                var activeWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

                return activeWindow == null ? _MainWindowHandle.Value : new WindowInteropHelper(activeWindow).Handle;
            }
        }


        /// <summary>
        /// Returns the large icon as a bitmap, or null when PickIconDlg returns zero, along with
        /// the file path and icon index read back after the dialog closes.
        /// </summary>
        public (BitmapSource?, string, int) OpenIconPickerDialog(string? pathToIconFile = null, int iconIndex = 0)
        {
            var iconFile = pathToIconFile ?? _EnvironmentService.GetFolderPath(Environment.SpecialFolder.System) + "\\shell32.dll";
            // The dialog writes the chosen path into this buffer, so its 260-character capacity is
            // passed as nMaxFile and bounds the returned path.
            var sb = new StringBuilder(iconFile, _MAX_PATH);
            var dialogResult = PickIconDlg(WindowHandle, sb, sb.Capacity, ref iconIndex);
            iconFile = sb.ToString();

            BitmapSource? iconSource = null;
            if (dialogResult != 0)
            {
                var largeIcon = new IntPtr[1];
                var smallIcon = new IntPtr[1];
                // Extracts only the icon at iconIndex; the large and small handles are native
                // resources and are both released with DestroyIcon after the bitmap is built.
                ExtractIconEx(iconFile, iconIndex, largeIcon, smallIcon, 1);
                iconSource = Imaging.CreateBitmapSourceFromHIcon(largeIcon[0], Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DestroyIcon(largeIcon[0]);
                DestroyIcon(smallIcon[0]);
            }

            return (iconSource, iconFile, iconIndex);
        }

        public void Initialize(Window window)
        {
            if (_MainWindowHandle == null)
            {
                _MainWindowHandle = new WindowInteropHelper(window).Handle;
            }
            if (_MainWindowHandle is null)
            {
                throw new Exception("Service is not initialized properly");
            }
        }
    }
}
