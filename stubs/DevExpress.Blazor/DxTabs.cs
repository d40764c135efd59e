// Stand-in for the third-party Blazor tabs and toolbar: a tab strip that switches its active index, and a toolbar of image buttons.
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public class TabClickEventArgs
    {
        public int TabIndex { get; set; }
    }

    public class DxTab : ComponentBase
    {
        [CascadingParameter] internal DxTabs Tabs { get; set; }
        [Parameter] public string Text { get; set; }

        protected override void OnInitialized()
        {
            Tabs?.AddTab(this);
        }
    }

    public class DxTabs : ComponentBase
    {
        [Parameter] public EventCallback<TabClickEventArgs> TabClick { get; set; }
        [Parameter] public SizeMode? SizeMode { get; set; }
        [Parameter] public int ActiveTabIndex { get; set; }
        [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        private readonly List<DxTab> tabs = new List<DxTab>();

        internal void AddTab(DxTab tab)
        {
            if (!tabs.Contains(tab)) { tabs.Add(tab); StateHasChanged(); }
        }

        private async System.Threading.Tasks.Task SelectAsync(int index)
        {
            await TabClick.InvokeAsync(new TabClickEventArgs { TabIndex = index });
            ActiveTabIndex = index;
            await ActiveTabIndexChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<DxTabs>>(0);
            b.AddAttribute(1, "Value", this);
            b.AddAttribute(2, "IsFixed", true);
            b.AddAttribute(3, "ChildContent", ChildContent);
            b.CloseComponent();
            b.OpenElement(4, "ul");
            b.AddAttribute(5, "class", "nav nav-tabs" + (SizeMode == Blazor.SizeMode.Small ? " small" : ""));
            for (int i = 0; i < tabs.Count; i++)
            {
                int index = i;
                b.OpenElement(6, "li");
                b.AddAttribute(7, "class", "nav-item");
                b.OpenElement(8, "a");
                b.AddAttribute(9, "href", "javascript:void(0)");
                b.AddAttribute(10, "class", "nav-link" + (i == ActiveTabIndex ? " active" : ""));
                b.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(index)));
                b.AddContent(12, tabs[i].Text);
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public interface IToolbarItemInfo
    {
        bool Checked { get; }
    }

    public class ToolbarItemClickEventArgs
    {
        public IToolbarItemInfo Info { get; set; }
        public MouseEventArgs MouseEventArgs { get; set; }
    }

    public class DxToolbar : ComponentBase
    {
        [Parameter] public SizeMode? SizeMode { get; set; }
        [Parameter] public RenderFragment Items { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "btn-toolbar d-flex gap-1" + (SizeMode == Blazor.SizeMode.Small ? " btn-group-sm" : ""));
            b.AddAttribute(2, "role", "toolbar");
            b.AddContent(3, Items);
            b.CloseElement();
        }
    }

    /// <summary>A toolbar button; one with a GroupName toggles its checked state on each click.</summary>
    public class DxToolbarItem : ComponentBase, IToolbarItemInfo
    {
        [Parameter] public string IconUrl { get; set; }
        [Parameter] public string Tooltip { get; set; }
        [Parameter] public string GroupName { get; set; }
        [Parameter] public ToolbarItemAlignment Alignment { get; set; }
        [Parameter] public EventCallback<ToolbarItemClickEventArgs> Click { get; set; }
        public bool Checked { get; private set; }

        private System.Threading.Tasks.Task OnClick(MouseEventArgs e)
        {
            // Each item flips only its own Checked state, with no link to other items that share
            // its GroupName. In the DevExpress toolbar, items with the same GroupName act as a
            // group in which checking one unchecks the others.
            if (!string.IsNullOrEmpty(GroupName)) Checked = !Checked;
            return Click.InvokeAsync(new ToolbarItemClickEventArgs { Info = this, MouseEventArgs = e });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", "btn btn-light" + (Checked ? " active" : "") + (Alignment == ToolbarItemAlignment.Right ? " ms-auto" : ""));
            b.AddAttribute(3, "title", Tooltip);
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            b.OpenElement(5, "img");
            b.AddAttribute(6, "src", IconUrl);
            b.AddAttribute(7, "alt", Tooltip);
            b.AddAttribute(8, "width", "16");
            b.AddAttribute(9, "height", "16");
            b.CloseElement();
            b.CloseElement();
        }
    }
}
