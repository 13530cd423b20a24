/*
 * Entry point for all dialog work. It shows custom dialogs, or custom windows that may run on a
 * parallel thread with a given priority, plus system and UI message boxes. Two events report a
 * dialog being loaded and closed. The caption-taking ShowUIMessageBox overload is marked obsolete
 * in favour of the one without it. The remaining methods create message boxes, folder, open and
 * save file dialogs, progress indicators, splash screens and wizard dialogs; a wizard may be
 * passed in or left null.
 */
using System;
using System.Threading;

namespace Zenlelio.WELVIREL.UI
{
    public interface IDialogService
    {
        event EventHandler DialogLoaded;
        event EventHandler DialogClosed;

        void ShowCustomDialog(IDialogViewModel content);
        void ShowCustomWindow(IDialogViewModel content, bool isInParallelThread = false, ThreadPriority priority = ThreadPriority.Normal);

        ESystemMessageBoxResult ShowSystemMessageBox(string messageBoxText, string caption, ESystemMessageBoxButton button, ESystemMessageBoxImage icon);

        [Obsolete("Use the method ShowUIMessageBox without caption parameter instead. (Support ends with Version 19.0)")]
        EUIMessageBoxResult ShowUIMessageBox(string instruction, string text, string caption, EUIMessageBoxButton button, EUIMessageBoxIcon icon);
        EUIMessageBoxResult ShowUIMessageBox(string instruction, string text, EUIMessageBoxButton button, EUIMessageBoxIcon icon);

        // AdvancedMessageBox
        IUIMessageBox CreateUIMessageBox();

        //FolderBrowserDialog
        IFolderBrowserDialog CreateFolderBrowserDialog();

        //OpenFileDialog
        IOpenFileDialog CreateOpenFileDialog();

        //SaveFileDialog
        ISaveFileDialog CreateSaveFileDialog();

        //ProgressDialog
        IUIProgressIndicator CreateUIProgressIndicator();

        //SplashScreen
        IUISplashScreenEx CreateUISplashScreen();

        //WizardDialog
        IUIWizardDialog CreateUIWizard(IUIWizard wizard = null);
    }
}
