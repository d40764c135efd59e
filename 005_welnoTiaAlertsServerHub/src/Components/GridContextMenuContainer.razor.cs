/*
 * Shows one of two context menus for a DevExpress grid, depending on which grid element was
 * right-clicked. The grid's handler passes the element to Grid_ContextMenu. That method stores the
 * clicked column or visible row index, asks GridContextMenuHelper for the menu items and opens the
 * matching menu at the mouse position. When the user picks an item, the menu's click handler
 * passes that item and the stored target to the helper, which acts on the grid. The stored target
 * must therefore be set before the menu opens, and it stays until the next right-click.
 */
using System.Collections;
using DevExpress.Blazor;
using welnoTia.Alerts.ServerHub.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace welnoTia.Alerts.ServerHub.Components
{
    public class GridContextMenuContainer : ComponentBase
    {
        [Parameter]
        public IGrid Grid { get; set; }

        private DxContextMenu ColumnContextMenu { get; set; }
        private DxContextMenu RowContextMenu { get; set; }
        private IEnumerable ColumnContextMenuData { get; set; }
        private IEnumerable RowContextMenuData { get; set; }

        /// <summary>
        /// The column and row index are captured at right-click time, because the item click
        /// arrives later and carries only the menu item.
        /// </summary>
        private IGridColumn ContextMenuColumn { get; set; }
        private int ContextMenuRowIndex { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "\r\n\r\n");

            builder.OpenComponent<DxContextMenu>(1);
            builder.AddAttribute(2, "Data", ColumnContextMenuData);
            builder.AddAttribute(3, "ItemClick", EventCallback.Factory.Create<ContextMenuItemClickEventArgs>(this, new Action<ContextMenuItemClickEventArgs>(ColumnContextMenu_ItemClick)));
            // Each mapping names the member of the data items to read for that menu property, here
            // a member with the same name.
            builder.AddAttribute(4, "DataMappings", (RenderFragment)(mappings =>
            {
                mappings.OpenComponent<DxContextMenuDataMapping>(5);
                mappings.AddAttribute(6, "Text", "Text");
                mappings.AddAttribute(7, "Visible", "Visible");
                mappings.AddAttribute(8, "Enabled", "Enabled");
                mappings.AddAttribute(9, "BeginGroup", "BeginGroup");
                mappings.AddAttribute(10, "CssClass", "CssClass");
                mappings.AddAttribute(11, "IconCssClass", "IconCssClass");
                mappings.CloseComponent();
            }));
            // The menu reference exists only after this component has rendered, and
            // Grid_ContextMenu calls ShowAsync on it.
            builder.AddComponentReferenceCapture(12, menu => ColumnContextMenu = (DxContextMenu)menu);
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\r\n\r\n");

            builder.OpenComponent<DxContextMenu>(14);
            builder.AddAttribute(15, "Data", RowContextMenuData);
            // Unlike the column handler, the row handler is asynchronous, because the helper's row
            // processing is awaited.
            builder.AddAttribute(16, "ItemClick", EventCallback.Factory.Create<ContextMenuItemClickEventArgs>(this, new Func<ContextMenuItemClickEventArgs, Task>(RowContextMenu_ItemClick)));
            builder.AddAttribute(17, "DataMappings", (RenderFragment)(mappings =>
            {
                mappings.OpenComponent<DxContextMenuDataMapping>(18);
                mappings.AddAttribute(19, "Text", "Text");
                mappings.AddAttribute(20, "Visible", "Visible");
                mappings.AddAttribute(21, "Enabled", "Enabled");
                mappings.AddAttribute(22, "BeginGroup", "BeginGroup");
                mappings.AddAttribute(23, "CssClass", "CssClass");
                mappings.AddAttribute(24, "IconCssClass", "IconCssClass");
                mappings.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(25, menu => RowContextMenu = (DxContextMenu)menu);
            builder.CloseComponent();
        }

        private void ColumnContextMenu_ItemClick(ContextMenuItemClickEventArgs e)
        {
            // The data item is cast to ContextMenuItem, so the items from GetColumnItems must be
            // of that type.
            GridContextMenuHelper.ProcessColumnMenuItemClick((ContextMenuItem)e.ItemInfo.DataItem, ContextMenuColumn, Grid);
        }

        private async Task RowContextMenu_ItemClick(ContextMenuItemClickEventArgs e)
        {
            await GridContextMenuHelper.ProcessRowMenuItemClickAsync((ContextMenuItem)e.ItemInfo.DataItem, ContextMenuRowIndex, Grid);
        }
        public async Task Grid_ContextMenu(GridCustomizeElementEventArgs e, MouseEventArgs mouseArgs)
        {
            if (GridContextMenuHelper.IsColumnContextMenuElement(e.ElementType))
            {
                ContextMenuColumn = e.Column;
                ColumnContextMenuData = GridContextMenuHelper.GetColumnItems(e);
                await ColumnContextMenu.ShowAsync(mouseArgs);
            }
            // This is a separate if, not an else, so if the helper classified one element type as
            // both, both menus would open in turn.
            if (GridContextMenuHelper.IsRowContextMenuElement(e.ElementType))
            {
                ContextMenuRowIndex = e.VisibleIndex;
                RowContextMenuData = GridContextMenuHelper.GetRowItems(e);
                await RowContextMenu.ShowAsync(mouseArgs);
            }
        }
    }
}
