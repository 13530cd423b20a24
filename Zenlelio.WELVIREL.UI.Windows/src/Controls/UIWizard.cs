/*
 * A WPF control that holds an IUIWizard in a dependency property and runs cleanup through one
 * overridable hook, OnUnloaded, called when the element unloads or when Dispose runs.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System.Windows.Automation.Peers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIWizard : Control, IDisposable
    {
        /// <summary>
        /// AffectsMeasure means assigning a new wizard invalidates measurement, so layout runs
        /// again; the default value is null.
        /// </summary>
        public static readonly DependencyProperty WizardInfoProperty = DependencyProperty.Register("WizardInfo", typeof(IUIWizard), typeof(UIWizard),
                                                                                               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public enum LayerDefault
        {
            HdrStoke,
            TxtHdr,
            Bg,
            DivFg,
            FtBg,
            TabStroke,
            TabBg,
            TabFg,
            TabStrokeVisit
        }

        public enum LayerActive
        {
            TabStroke,
            TabBg,
            TabFg
        }

        public UIWizard()
        {
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Empty here; derived controls override it to clean up, and must allow a null event
        /// argument when it is called from Dispose.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        { }

        public void Dispose()
        {
            // Invoke runs synchronously on the control's UI thread, and the handler is detached
            // first so a later Unloaded event cannot repeat the cleanup.
            Dispatcher?.Invoke(new Action(() =>
            {
                Unloaded -= OnUnloaded;

                OnUnloaded(this, null);
            }));
        }

        public IUIWizard WizardInfo
        {
            get { return (IUIWizard)GetValue(WizardInfoProperty); }
            set { SetValue(WizardInfoProperty, value); }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UIFrameworkElementAutomationPeer(this);
        }
    }
}
