// Stand-in for Blazor.Bootstrap's Sidebar and its nav-item types, which the layout names but does not render.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;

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

    /// <summary>The layout keeps a field of this type and toggles it; no page renders it.</summary>
    public class Sidebar : ComponentBase
    {
        public bool Collapsed { get; private set; }

        public void ToggleSidebar()
        {
            Collapsed = !Collapsed;
        }
    }
}
