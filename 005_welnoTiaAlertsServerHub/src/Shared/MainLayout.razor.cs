/*
 * Lays out every page: a page title, a left column holding NavMenu, and a main area whose article
 * renders the routed page's Body. NavMenu reports icon-mode changes through its ShowIconMenu
 * callback, and ToggleIconMenu stores them in _iconMenuActive. IconMenuCssClass turns that flag
 * into an inline width. A sidebar data provider builds a fixed list of navigation items on the
 * first request and reuses it afterwards.
 */
using BlazorBootstrap;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace welnoTia.Alerts.ServerHub.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// This empty attribute is added to each element so that component-scoped CSS selectors
        /// match only this layout's markup.
        /// </summary>
        private const string ScopeId = "b-yt0pej6u40";

        private DxTreeView treeView;
        private Sidebar sidebar;
        private IEnumerable<NavItem> navItems;
        private bool applyPurpleStyle = true;
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        // Icon Menus
        private bool _iconMenuActive { get; set; }
        /// <summary>
        /// Despite the name, this is an inline style value: 80 px wide in icon mode, and null (no
        /// style) otherwise.
        /// </summary>
        private string IconMenuCssClass => _iconMenuActive ? "width: 80px;" : null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "welnoTia.Alerts.ServerHub");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "page vh-100");
            builder.AddAttribute(6, ScopeId);

            builder.OpenElement(7, "container");
            builder.AddAttribute(8, ScopeId);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "navbar-nav vh-100");
            builder.AddAttribute(11, ScopeId);
            builder.OpenComponent<NavMenu>(12);
            // The callback is created with this layout as receiver, so invoking it from NavMenu
            // also re-renders the layout.
            builder.AddAttribute(13, "ShowIconMenu", EventCallback.Factory.Create<bool>(this, new Action<bool>(ToggleIconMenu)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n\r\n    ");

            builder.OpenElement(15, "main");
            builder.AddAttribute(16, "class", "vh-90");
            builder.AddAttribute(17, ScopeId);
            // The raw markup carries the scope attribute written out literally, since it does not
            // go through the ScopeId constant.
            builder.AddMarkupContent(18, "<div class=\"row row-bordered\" style=\"width:100%; height:4%; margin: auto; text-align:right\" b-yt0pej6u40><div class=\"nav-item px-3\" b-yt0pej6u40></div></div>\r\n        ");
            builder.OpenElement(19, "article");
            builder.AddAttribute(20, "class", "content px-4 vh-100");
            builder.AddAttribute(21, ScopeId);
            builder.AddContent(22, Body);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected void ToggleIconMenu(bool iconMenuActive)
        {
            _iconMenuActive = iconMenuActive;
        }

        /// <summary>
        /// Builds navItems on the first call only. Later calls hand the cached list to
        /// request.ApplyTo, wrapped in an already completed task.
        /// </summary>
        private async Task<SidebarDataProviderResult> SidebarDataProvider(SidebarDataProviderRequest request)
        {
            if (navItems == null)
            {
                navItems = GetNavItems();
            }
            return await Task.FromResult(request.ApplyTo(navItems));
        }

        private IEnumerable<NavItem> GetNavItems()
        {
            // Assigns the field as well as returning it, so callers get the same list either way.
            navItems = new List<NavItem>() {
            new NavItem { Id = "1", Href = "/AlertView", IconName = IconName.ViewList, Text = "Live Alerts"},
            new NavItem { Id = "2", Href = "/Settings", IconName = IconName.Gear, Text = "Settings", IconColor= IconColor.Primary},
            new NavItem { Id = "3", Href = "/Video", IconName = IconName.CameraVideoFill, Text = "Video", IconColor= IconColor.Primary},
            new NavItem { Id = "4", Href = "/Tests", IconName = IconName.CursorFill, Text = "Tests", IconColor= IconColor.Primary},
            };
            return navItems;
        }

        private void ToogleSidebar()
        {
            sidebar.ToggleSidebar();
        }

    }
}
