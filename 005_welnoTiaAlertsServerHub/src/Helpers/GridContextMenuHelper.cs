/*
 * Supplies the right-click menus for DevExpress grids and runs the command that was picked. The
 * element tests choose between the header menu and the row menu, the Get methods build that menu's
 * items, and the Process methods map a clicked item's ItemType to a call on the grid. Header menus
 * can sort by the clicked column, while row menus only offer the grid-wide actions.
 */
using DevExpress.Blazor;

namespace welnoTia.Alerts.ServerHub.Helpers
{
    /// <summary>
    /// Actions offered by the grids' right-click menus.
    /// </summary>
    public enum GridContextMenuItemType
    {
        /// <summary>
        /// Stored in ContextMenuItem.ItemType, where ProcessColumnMenuItemClick switches on it; a
        /// value with no case there is ignored.
        /// </summary>
        SortAscending,
        SortDescending,
        ClearSorting,
        ShowColumnChooser
    }

    /// <summary>
    /// Builds the column (header) and row menus of a grid and carries out the chosen item on it.
    /// </summary>
    public static class GridContextMenuHelper
    {
        /// <summary>
        /// Only header cells and data rows get a menu; every other element type returns false.
        /// </summary>
        public static bool IsContextMenuElement(GridElementType elementType)
        {
            return IsColumnContextMenuElement(elementType) || IsRowContextMenuElement(elementType);
        }

        public static bool IsColumnContextMenuElement(GridElementType elementType)
        {
            return elementType == GridElementType.HeaderCell;
        }

        public static bool IsRowContextMenuElement(GridElementType elementType)
        {
            return elementType == GridElementType.DataRow;
        }

        /// <summary>
        /// Builds a new list on each call, so a caller may change Enabled or Visible on it without
        /// touching other menus. Clear Sorting and Column Chooser stay enabled even when the column
        /// cannot be sorted.
        /// </summary>
        public static List<ContextMenuItem> GetColumnItems(GridCustomizeElementEventArgs e)
        {
            // Sorting needs a column with a field; the grid's own header click sorts the same way.
            bool sortable = e.Column != null && !string.IsNullOrEmpty(e.Column.FieldName);
            return new List<ContextMenuItem>()
            {
                new ContextMenuItem() { ItemType = GridContextMenuItemType.SortAscending, Text = "Sort Ascending", Enabled = sortable, Visible = true, IconCssClass = "fa fa-sort-amount-asc" },
                new ContextMenuItem() { ItemType = GridContextMenuItemType.SortDescending, Text = "Sort Descending", Enabled = sortable, Visible = true, IconCssClass = "fa fa-sort-amount-desc" },
                new ContextMenuItem() { ItemType = GridContextMenuItemType.ClearSorting, Text = "Clear Sorting", Enabled = true, Visible = true },
                new ContextMenuItem() { ItemType = GridContextMenuItemType.ShowColumnChooser, Text = "Column Chooser", Enabled = true, Visible = true, BeginGroup = true, IconCssClass = "fa fa-columns" }
            };
        }

        /// <summary>
        /// The sort items are left out because a row has no column to sort by, and the list does
        /// not depend on which row was clicked.
        /// </summary>
        public static List<ContextMenuItem> GetRowItems(GridCustomizeElementEventArgs e)
        {
            return new List<ContextMenuItem>()
            {
                new ContextMenuItem() { ItemType = GridContextMenuItemType.ClearSorting, Text = "Clear Sorting", Enabled = true, Visible = true },
                new ContextMenuItem() { ItemType = GridContextMenuItemType.ShowColumnChooser, Text = "Column Chooser", Enabled = true, Visible = true, IconCssClass = "fa fa-columns" }
            };
        }

        public static void ProcessColumnMenuItemClick(ContextMenuItem item, IGridColumn column, IGrid grid)
        {
            // A missing item or grid does nothing. Clear Sorting and Column Chooser never read
            // column, which is why the row handler can pass null.
            if (item == null || grid == null) return;
            switch (item.ItemType)
            {
                case GridContextMenuItemType.SortAscending:
                    grid.SortBy(column?.FieldName, GridColumnSortOrder.Ascending);
                    break;
                case GridContextMenuItemType.SortDescending:
                    grid.SortBy(column?.FieldName, GridColumnSortOrder.Descending);
                    break;
                case GridContextMenuItemType.ClearSorting:
                    grid.ClearSort();
                    break;
                case GridContextMenuItemType.ShowColumnChooser:
                    // The chooser opens at the fixed point (200, 150), not next to the header that
                    // was clicked.
                    grid.ShowColumnChooser(new DialogDisplayOptions(new System.Drawing.Point(200, 150)));
                    break;
            }
        }

        /// <summary>
        /// Completes synchronously and returns an already finished task; visibleIndex has no effect
        /// on what happens.
        /// </summary>
        public static Task ProcessRowMenuItemClickAsync(ContextMenuItem item, int visibleIndex, IGrid grid)
        {
            // The row menu holds grid-wide actions only, so the column handler does the work.
            ProcessColumnMenuItemClick(item, null, grid);
            return Task.CompletedTask;
        }
    }
}
