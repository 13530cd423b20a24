/*
 * Tray icon contract: click and double-click events, an icon set from a stream, a tooltip, a
 * hidden flag and a context menu of IUIMenuGenericItem entries, with change notices.
 */
using System;
using System.ComponentModel;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ITrayServiceContract : INotifyPropertyChanged
    {
        #region Events

        event Action Click;

        event Action DoubleClick;

        #endregion Events

        #region Methods

        void SetIconFromStream(System.IO.Stream iconStream);

        #endregion Methods

        #region Properties

        string ToolTip { get; set; }

        bool IsHidden { get; set; }

        System.Collections.Generic.IEnumerable<IUIMenuGenericItem> ContextMenu { get; set; }

        #endregion Properties
    }
}
