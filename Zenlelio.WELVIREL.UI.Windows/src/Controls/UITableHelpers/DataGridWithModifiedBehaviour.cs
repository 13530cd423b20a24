/*
 * Makes a DataGrid report itself to UI Automation through its own peer, select the row under the
 * mouse when a context menu opens, and leave Delete and Copy to other elements. CanExecute for
 * Delete and Copy continues routing, so elements above the grid decide both commands, and Copy
 * does nothing in the grid itself. The custom peer reports the DataGrid control type. It passes
 * patterns and children to a separate DataGridAutomationPeer, and it gives item peers fixed names.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls.UITableHelpers
{
    internal class DataGridWithModifiedBehaviour : DataGrid
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ControlSpecificCustomAutomationPeer(this);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // The mouse is often over an element inside a cell, so the code walks up to the
            // nearest DataGridCell.
            var cell = Mouse.DirectlyOver as DataGridCell ?? (Mouse.DirectlyOver as UIElement).FindAncestor<DataGridCell>();
            // A cell whose nearest DataGrid is a different grid, such as one nested inside a row,
            // is ignored.
            if (cell != null && !ReferenceEquals(cell.FindAncestor<DataGrid>(), this))
            {
                cell = null;
            }
            // The selection state is recorded before the base call so the code can tell whether
            // the base call changed it.
            var isSelected = cell?.IsSelected == true;
            base.OnContextMenuOpening(e);
            // If the base call left the cell's selection as it was, the whole row holding the cell
            // is selected; if the base call changed it, nothing more is done.
            if (cell != null && cell.IsSelected == isSelected)
            {
                cell.FindAncestor<DataGridRow>().IsSelected = true;
            }
        }

        protected override void OnCanExecuteDelete(CanExecuteRoutedEventArgs e)
        {
            // The grid does not handle Delete, so CanExecute is decided by an element further
            // along the route.
            e.Handled = false;
            e.ContinueRouting = true;
        }

        /// <summary>
        /// The empty body keeps DataGrid's own clipboard copy from running.
        /// </summary>
        protected override void OnExecutedCopy(ExecutedRoutedEventArgs args)
        {

        }

        protected override void OnCanExecuteCopy(CanExecuteRoutedEventArgs args)
        {
            if (args != null)
            {
                args.ContinueRouting = true;
            }
        }

        private class ControlSpecificCustomAutomationPeer : ItemsControlAutomationPeer
        {
            private readonly DataGridAutomationPeer _DataGridPeer;
            private readonly System.Reflection.MethodInfo _GetChildrenCore;

            public ControlSpecificCustomAutomationPeer(DataGrid owner) : base(owner)
            {
                // A second, standard peer for the same grid supplies the patterns and children
                // that this peer passes on.
                _DataGridPeer = new DataGridAutomationPeer(owner);
                // GetChildrenCore is protected, so it is found by reflection once here and then
                // invoked in GetChildrenCore below.
                _GetChildrenCore = _DataGridPeer.GetType().GetMethod("GetChildrenCore", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy);
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.DataGrid;
            }

            public override object GetPattern(PatternInterface patternInterface)
            {
                return _DataGridPeer.GetPattern(patternInterface);
            }

            protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
            {
                // The cast assumes the reflected method returns a List<AutomationPeer>.
                return (System.Collections.Generic.List<AutomationPeer>)_GetChildrenCore.Invoke(_DataGridPeer, null);
            }

            protected override string GetNameCore()
            {
                return "UITable_DataGrid";
            }

            protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
            {
                return new CustomDummyItemAutomationPeer(item, this);
            }
        }

        private class CustomDummyItemAutomationPeer : ItemAutomationPeer
        {
            public CustomDummyItemAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
            {
            }

            protected override string GetNameCore()
            {
                // For example, an item whose ToString gives "Row1" is named
                // "UITable_DataGrid_Item_Row1", and a null item is named
                // "UITable_DataGrid_Item_Null".
                return "UITable_DataGrid_Item_" + (Item?.ToString() ?? "Null");
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Edit;
            }

            protected override string GetClassNameCore()
            {
                return "UITable_DataGrid_Item";
            }
        }
    }
}
