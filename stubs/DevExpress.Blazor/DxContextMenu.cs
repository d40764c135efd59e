// Stand-in for the third-party Blazor context menu: lists its Data items at the mouse position and reports the clicked one.
using System.Collections;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public class ContextMenuItemInfo
    {
        public object DataItem { get; set; }
    }

    public class ContextMenuItemClickEventArgs
    {
        public ContextMenuItemInfo ItemInfo { get; set; }
    }

    /// <summary>Names the properties of a data item that hold each menu item setting.</summary>
    public class DxContextMenuDataMapping : ComponentBase
    {
        [CascadingParameter] internal DxContextMenu Menu { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string Visible { get; set; }
        [Parameter] public string Enabled { get; set; }
        [Parameter] public string BeginGroup { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string IconCssClass { get; set; }

        protected override void OnParametersSet()
        {
            if (Menu != null) Menu.Mapping = this;
        }
    }

    public class DxContextMenu : ComponentBase
    {
        [Parameter] public IEnumerable Data { get; set; }
        [Parameter] public EventCallback<ContextMenuItemClickEventArgs> ItemClick { get; set; }
        [Parameter] public RenderFragment DataMappings { get; set; }
        /// <summary>
        /// Only a single mapping is kept and items are drawn as one flat list. DevExpress's context
        /// menu builds nested submenus from a Children mapping, which this stub lacks.
        /// </summary>
        internal DxContextMenuDataMapping Mapping;
        private bool shown;
        private double x, y;

        public Task ShowAsync(MouseEventArgs e)
        {
            x = e?.ClientX ?? 0;
            y = e?.ClientY ?? 0;
            shown = true;
            return InvokeAsync(StateHasChanged);
        }

        public Task HideAsync()
        {
            shown = false;
            return InvokeAsync(StateHasChanged);
        }

        private object Read(object item, string field, object fallback)
        {
            // A mapped field that is empty falls back to the default. A field holding a non-bool
            // value makes the bool casts below throw in this stub.
            return string.IsNullOrEmpty(field) ? fallback : DxGrid.ReadValue(item, field) ?? fallback;
        }

        private async Task OnItemClick(object item)
        {
            shown = false;
            await ItemClick.InvokeAsync(new ContextMenuItemClickEventArgs { ItemInfo = new ContextMenuItemInfo { DataItem = item } });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<DxContextMenu>>(0);
            b.AddAttribute(1, "Value", this);
            b.AddAttribute(2, "IsFixed", true);
            b.AddAttribute(3, "ChildContent", DataMappings);
            b.CloseComponent();
            // With no Data nothing is drawn. This stub has no markup-defined items, unlike
            // DevExpress's menu, which also accepts items declared as child markup.
            if (!shown || Data == null) return;
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "dx-context-menu-backdrop");
            b.AddAttribute(20, "style", "position:fixed;inset:0;z-index:1065");
            b.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideAsync));
            b.AddAttribute(7, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, HideAsync));
            b.AddEventPreventDefaultAttribute(8, "oncontextmenu", true);
            b.CloseElement();
            b.OpenElement(9, "ul");
            b.AddAttribute(10, "class", "dx-context-menu dropdown-menu show");
            b.AddAttribute(11, "style", System.FormattableString.Invariant($"position:fixed;left:{x}px;top:{y}px;z-index:1070"));
            foreach (var item in Data)
            {
                if (!(bool)Read(item, Mapping?.Visible, true)) continue;
                if ((bool)Read(item, Mapping?.BeginGroup, false)) b.AddMarkupContent(12, "<li><hr class=\"dropdown-divider\"></li>");
                bool enabled = (bool)Read(item, Mapping?.Enabled, true);
                var data = item;
                b.OpenElement(13, "li");
                b.OpenElement(14, "button");
                b.AddAttribute(15, "type", "button");
                b.AddAttribute(16, "class", ("dropdown-item " + Read(item, Mapping?.CssClass, "")).Trim() + (enabled ? "" : " disabled"));
                if (enabled) b.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemClick(data)));
                var icon = Read(item, Mapping?.IconCssClass, null) as string;
                if (!string.IsNullOrEmpty(icon)) b.AddMarkupContent(18, "<span class=\"" + System.Net.WebUtility.HtmlEncode(icon) + " me-2\"></span>");
                b.AddContent(19, Read(item, Mapping?.Text, item)?.ToString());
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
