// Stand-in for Blazor.Bootstrap's Sidebar and its nav-item types: a nav list of links that collapses and expands.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace BlazorBootstrap
{
    public enum IconName { ViewList, Gear, CameraVideoFill, CursorFill }

    public enum IconColor { None, Primary }

    public class NavItem
    {
        public string Id { get; set; }
        public string Href { get; set; }
        public IconName IconName { get; set; }
        public IconColor IconColor { get; set; }
        public string Text { get; set; }
    }

    public class SidebarDataProviderRequest
    {
        public SidebarDataProviderResult ApplyTo(IEnumerable<NavItem> data)
        {
            return new SidebarDataProviderResult { Data = data?.ToList() ?? new List<NavItem>() };
        }
    }

    public class SidebarDataProviderResult
    {
        public IEnumerable<NavItem> Data { get; set; }
    }

    public class Sidebar : ComponentBase
    {
        [Parameter] public IEnumerable<NavItem> Items { get; set; }
        private bool collapsed;

        public void ToggleSidebar()
        {
            collapsed = !collapsed;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", collapsed ? "sidebar collapsed" : "sidebar");
            foreach (var item in Items ?? Enumerable.Empty<NavItem>())
            {
                builder.OpenComponent<NavLink>(2);
                builder.SetKey(item.Id);
                builder.AddAttribute(3, "class", "nav-link");
                builder.AddAttribute(4, "href", item.Href);
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(b => b.AddContent(0, collapsed ? "" : item.Text)));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }
}
