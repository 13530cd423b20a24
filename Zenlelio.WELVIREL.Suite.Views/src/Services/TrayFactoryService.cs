/*
 * Creates at most one tray service at a time and exports it as ITrayServiceContract, handing it
 * back to the caller as an IDisposable. The nested TrayService wraps a Windows Forms NotifyIcon
 * that it creates lazily: until its first access, the icon and tooltip wait in fields. Context
 * menu items come through a weak collection and property event handler, and every change rebuilds
 * the whole ContextMenuStrip. Disposing the tray service tears down the NotifyIcon and clears the
 * factory's cached instance, so the next ExportTrayService call builds and exports a fresh one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows.Extensions;

using Icon = System.Drawing.Icon;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>An export service for the Suite tray service.</summary>
[Export(typeof(ITrayFactoryServiceContract))]
internal class TrayFactoryService : ITrayFactoryServiceContract
{
    #region Fields

    /// <summary>
    /// This is used to publish the created tray service so other parts can resolve it as
    /// ITrayServiceContract.
    /// </summary>
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    /// <summary>
    /// This supplies the tray icon's image stream and the application name used as its initial
    /// tooltip.
    /// </summary>
    private readonly IApplicationServiceContract _ApplicationService;
    /// <summary>
    /// This creates the weak handler that TrayService uses to follow its context menu collection
    /// and item properties.
    /// </summary>
    private readonly IUIWeakEventListenerServiceExt _WeakEventListenerService;

    /// <summary>
    /// This caches the current tray service instance. It is reset to null by TrayService.Dispose,
    /// but only when that instance had created its NotifyIcon.
    /// </summary>
    private TrayService? _TrayService;

    private readonly ILogger<TrayFactoryService> _Logger;

    #endregion

    #region Constructors

    [ImportingConstructor]
    public TrayFactoryService([Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] IApplicationServiceContract applicationService, [Import] IUIWeakEventListenerServiceExt weakEventListenerService,
                              [Import] ILoggerFactory loggerFactory)
    {
        _SimpleComponentModelService = simpleComponentModelService;
        _ApplicationService = applicationService;
        _WeakEventListenerService = weakEventListenerService;

        _Logger = new Logger<TrayFactoryService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    #endregion

    #region Methods

    /// <summary>Exports the tray service.</summary>
    /// <returns>The <see cref="IDisposable" /> of the tray service.</returns>
    public IDisposable? ExportTrayService()
    {
        // A second call while an instance exists returns the same object without exporting it
        // again.
        if (_TrayService is null)
        {
            using Stream iconStream = _ApplicationService.IconStream;
            // The icon stream is disposed when the if block ends, after the TrayService
            // constructor has built its Icon from it.
            _TrayService = new TrayService(this, iconStream, _ApplicationService.Name);
            // The cast is needed because TrayService is private; the value is exported under the
            // public contract type.
            _SimpleComponentModelService.ExportReplaceableValue((ITrayServiceContract)_TrayService);
        }

        return _TrayService;
    }

    #endregion

    #region Subtypes

    /// <summary>
    /// This is a view model that wraps the tray NotifyIcon. Property setters act only on the live
    /// NotifyIcon and raise change notification only on a real change.
    /// </summary>
    private class TrayService : UIViewModel, ITrayServiceContract, IDisposable
    {
        #region Fields

        private readonly TrayFactoryService _Parent;

        /// <summary>
        /// These hold the icon and tooltip until the NotifyIcon exists. The NotifyIcon getter moves
        /// them into it and then sets both fields to null.
        /// </summary>
        private Icon? _Icon;
        private string? _Tooltip;
        private NotifyIcon? _NotifyIcon;

        /// <summary>
        /// This watches the menu collection and its items. It is null after Dispose, which makes
        /// ContextMenu read null and ignore writes.
        /// </summary>
        private IUIWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIMenuGenericItem>>? _ContextMenuHandler;

        #endregion

        #region Events

        /// <summary>
        /// This is raised only for left mouse button clicks on the tray icon.
        /// </summary>
        public event Action? Click;
        public event Action? DoubleClick;

        #endregion

        #region Constructors

        public TrayService(TrayFactoryService parent, Stream iconStream, string tooltip)
        {
            // The handler gets three callbacks: one for a replaced collection, one for a changed
            // collection and one for a changed item property. All three rebuild the menu strip.
            _ContextMenuHandler = parent._WeakEventListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUIMenuGenericItem>, IUIMenuGenericItem>(
                OnContextMenuChanged, OnContextMenuCollectionChanged, OnContextMenuPropertyChanged);

            _Parent = parent;

            // A null stream or tooltip throws before anything is stored, but the weak handler has
            // already been created by then.
            _Icon = new Icon(iconStream ?? throw new ArgumentNullException(nameof(iconStream)));
            _Tooltip = tooltip ?? throw new ArgumentNullException(nameof(tooltip));
        }

        #endregion

        #region Methods

        /// <summary>
        /// When the NotifyIcon was never created, only the pending icon and tooltip are cleared.
        /// Otherwise the icon is hidden, detached from its menu and handlers, and disposed, and the
        /// factory's cache is cleared.
        /// </summary>
        public void Dispose()
        {
            _Icon = null;
            _Tooltip = null;

            if (_NotifyIcon is not null)
            {
                _ContextMenuHandler?.Dispose();
                _ContextMenuHandler = null;

                // Hiding the icon before disposing it takes it out of the notification area at
                // once.
                _NotifyIcon.Visible = false;
                _NotifyIcon.ContextMenuStrip = null;

                _NotifyIcon.DoubleClick -= OnDoubleClick;
                _NotifyIcon.MouseClick -= OnClick;

                _NotifyIcon.Dispose();
                _NotifyIcon = null;

                // Clearing the parent's cache lets a later ExportTrayService call create and
                // export a new tray service.
                _Parent._TrayService = null;
            }
        }

        /// <summary>Sets the icon from a stream.</summary>
        /// <param name="iconStream">The stream which contains the new icon.</param>
        [ExcludeFromCodeCoverage]
        public void SetIconFromStream(Stream iconStream)
        {
            // Reading NotifyIcon creates and shows the tray icon if it does not exist yet, so the
            // new icon is always applied to a live NotifyIcon.
            if (NotifyIcon is not null)
            {
                Icon = new Icon(iconStream ?? throw new ArgumentNullException(nameof(iconStream)));
            }
        }

        [ExcludeFromCodeCoverage]
        private void OnClick(object? sender, MouseEventArgs e)
        {
            // Right clicks are ignored here, so opening the context menu does not raise Click.
            if (e is { Button: MouseButtons.Left })
            {
                Click?.Invoke();
            }
        }

        [ExcludeFromCodeCoverage]
        private void OnDoubleClick(object? sender, EventArgs e)
        {
            DoubleClick?.Invoke();
        }

        [ExcludeFromCodeCoverage]
        private void OnContextMenuChanged(IEnumerable<IUIMenuGenericItem>? oldValue, IEnumerable<IUIMenuGenericItem>? newValue)
        {
            // The whole menu is rebuilt from the new collection; the old value is not used.
            UpdateContextMenuStrip(newValue);
        }

        [ExcludeFromCodeCoverage]
        private void OnContextMenuCollectionChanged(IEnumerable<IUIMenuGenericItem>? target, object? args)
        {
            // Any change to the collection's contents rebuilds the entire menu, not just the
            // changed entries.
            UpdateContextMenuStrip(target);
        }

        [ExcludeFromCodeCoverage]
        private void OnContextMenuPropertyChanged(IEnumerable<IUIMenuGenericItem>? target, IUIMenuGenericItem? item, PropertyChangedEventArgs? args)
        {
            // A property change on a single item also rebuilds the whole menu, so header or
            // command changes take effect.
            UpdateContextMenuStrip(target);
        }

        [ExcludeFromCodeCoverage]
        private void UpdateContextMenuStrip(IEnumerable<IUIMenuGenericItem>? newValue)
        {
            // This access creates the NotifyIcon if needed, so updating the menu also makes the
            // tray icon appear.
            if (NotifyIcon is not null)
            {
                // A new strip replaces the previous one every time. A null collection therefore
                // leaves an empty menu instead of the old items.
                NotifyIcon.ContextMenuStrip = new ContextMenuStrip();

                if (newValue is not null)
                {
                    foreach (IUIMenuGenericItem item in newValue)
                    {
                        // Only IUIMenuItem entries become menu entries; other IUIMenuGenericItem
                        // kinds are skipped.
                        if (item is IUIMenuItem menuItem)
                        {
                            // The header is used as the text only when it is a string; otherwise
                            // the entry gets null text. No image is set, and a click runs the
                            // item's command.
                            NotifyIcon.ContextMenuStrip.Items.Add(menuItem.Header as string, null, (_, _) =>
                                                                                                   {
                                                                                                       // A null command makes this false, so clicking an
                                                                                                       // entry without a command does nothing.
                                                                                                       if (menuItem.Command?.CanExecute(menuItem.CommandParameter) ?? false)
                                                                                                       {
                                                                                                           menuItem.Command.Execute(menuItem.CommandParameter);
                                                                                                       }
                                                                                                   });
                        }
                    }
                }
            }
        }

        #endregion

        #region Properties

        [ExcludeFromCodeCoverage]
        public Icon? Icon
        {
            // Reading the icon creates the NotifyIcon, so the getter returns the icon actually
            // shown.
            get { return NotifyIcon?.Icon ?? _Icon; }

            set
            {
                // Notification is raised only when a different Icon instance is assigned. The same
                // reference is ignored.
                if (NotifyIcon is not null && !ReferenceEquals(NotifyIcon.Icon, value))
                {
                    NotifyIcon.Icon = value!;
                    OnPropertyChanged();
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public string? ToolTip
        {
            // This reads the live NotifyIcon text, creating the NotifyIcon first if needed.
            get { return NotifyIcon?.Text ?? _Tooltip; }

            set
            {
                // This uses ordinal string comparison, so a case-only change still updates the
                // text and notifies.
                if (NotifyIcon is not null && !string.Equals(NotifyIcon.Text, value))
                {
                    NotifyIcon.Text = value;
                    OnPropertyChanged();
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public bool IsHidden
        {
            // This is true whenever the icon is not visible. The getter creates the NotifyIcon,
            // which starts visible.
            get { return NotifyIcon?.Visible != true; }

            set
            {
                // The equality test detects a real change. For example, with Visible true, setting
                // IsHidden to true finds Visible equal to value and sets Visible to false; setting
                // IsHidden to false finds them different and does nothing.
                if (NotifyIcon is not null && NotifyIcon.Visible == value)
                {
                    NotifyIcon.Visible = !value;
                    OnPropertyChanged();
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public IEnumerable<IUIMenuGenericItem>? ContextMenu
        {
            // The menu lives only as the weak handler's Target; no separate copy is kept.
            get { return _ContextMenuHandler?.Target; }

            set
            {
                if (_ContextMenuHandler is not null && !ReferenceEquals(_ContextMenuHandler.Target, value))
                {
                    // Handing a new collection to the handler is how the menu gets rebuilt through
                    // OnContextMenuChanged.
                    _ContextMenuHandler.Target = value;
                    OnPropertyChanged();
                }
            }
        }

        [ExcludeFromCodeCoverage]
        private NotifyIcon? NotifyIcon
        {
            get
            {
                // On first access, the NotifyIcon is created visible with the pending icon and
                // tooltip, and those fields are then cleared. Click handlers are attached once
                // here and detached in Dispose.
                if (_NotifyIcon is null)
                {
                    _NotifyIcon = new NotifyIcon
                                  {
                                      Icon = _Icon!, Text = _Tooltip, Visible = true
                                  };

                    _Icon = null;
                    _Tooltip = null;

                    _NotifyIcon.MouseClick += OnClick;
                    _NotifyIcon.DoubleClick += OnDoubleClick;
                }

                return _NotifyIcon;
            }
        }

        #endregion
    }

    #endregion
}
