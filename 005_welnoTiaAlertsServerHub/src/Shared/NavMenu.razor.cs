/*
 * Renders the side navigation: a top bar with a toggle image, and a nav with links to Servers and
 * Alerts. Two independent flags drive it. IconMenuActive hides the link labels, leaving only the
 * icons, and each time it flips it is reported to the parent through ShowIconMenu. collapseNavMenu
 * flips on every click inside the nav. OnInitialized toggles the icon flag once, so the menu
 * starts in icon mode and the parent learns this at start-up.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System.Timers;

namespace welnoTia.Alerts.ServerHub.Shared
{
    public class NavMenu : ComponentBase
    {
        private const string ScopeId = "b-mfkoneiw87";

        /// <summary>
        /// Starts true, and each click anywhere on the nav element inverts it.
        /// </summary>
        private bool collapseNavMenu = true;

        //Icon Menu
        private bool IconMenuActive { get; set; }
        [Parameter]
        public EventCallback<bool> ShowIconMenu { get; set; }
        /// <summary>
        /// Gives "collapse" while collapsed, and null, meaning no class, when expanded.
        /// </summary>
        private string NavMenuCssClass => collapseNavMenu ? "collapse" : null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "navigation");
            builder.AddAttribute(2, ScopeId);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "top-row ps-3 navbar navbar-dark");
            builder.AddAttribute(5, ScopeId);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container-fluid");
            builder.AddAttribute(8, ScopeId);
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "float-start");
            builder.AddAttribute(11, "style", "text-align:left;color:white;");
            builder.AddAttribute(12, "aria-hidden", "true");
            builder.AddAttribute(13, ScopeId);
            builder.OpenElement(14, "img");
            builder.AddAttribute(15, "id", "btnToggle");
            builder.AddAttribute(16, "style", "text-align:left");
            builder.AddAttribute(17, "src", "images/welnoTiaCollapse.png");
            // Clicking the image flips icon mode; the click arguments are ignored because
            // ToggleIconMenu takes none.
            builder.AddAttribute<MouseEventArgs>(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ToggleIconMenu)));
            builder.AddAttribute(19, ScopeId);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n\r\n    ");

            builder.OpenElement(21, "nav");
            builder.AddAttribute(22, "class", "navbar border border-primary flex-column vh-100");
            // The handler sits on the whole nav, so clicks on its links also toggle
            // collapseNavMenu.
            builder.AddAttribute<MouseEventArgs>(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ToggleNavMenu)));
            builder.AddAttribute(24, ScopeId);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "style", "align-content: flex-start !important");
            builder.AddAttribute(27, ScopeId);

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "nav-item px-3");
            builder.AddAttribute(30, ScopeId);
            builder.OpenComponent<NavLink>(31);
            builder.AddAttribute(32, "class", "nav-link");
            builder.AddAttribute(33, "href", "/Servers");
            // NavLinkMatch.All marks this link active only when the whole URL matches /Servers,
            // not on deeper paths.
            builder.AddAttribute(34, "Match", NavLinkMatch.All);
            builder.AddAttribute(35, "data-bs-toggle", "tooltip");
            builder.AddAttribute(36, "data-bs-placement", "right");
            builder.AddAttribute(37, "title", "Servers");
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(link =>
            {
                link.AddMarkupContent(39, "<span class=\"fa fa-server\" aria-hidden=\"true\" style=\"text-align:center\" b-mfkoneiw87></span>");
                // Labels are added only outside icon mode; the fragment reads the flag each time
                // the link renders.
                if (!IconMenuActive)
                {
                    link.AddMarkupContent(40, "<label b-mfkoneiw87>&nbsp Servers</label>");
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(41, "\r\n            ");

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "nav-item px-3");
            builder.AddAttribute(44, ScopeId);
            builder.OpenComponent<NavLink>(45);
            builder.AddAttribute(46, "class", "nav-link");
            // A relative href with the default prefix match, so the link is also active for paths
            // below Alerts.
            builder.AddAttribute(47, "href", "Alerts");
            builder.AddAttribute(48, "data-bs-toggle", "tooltip");
            builder.AddAttribute(49, "data-bs-placement", "right");
            builder.AddAttribute(50, "title", "Alerts");
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(link =>
            {
                link.AddMarkupContent(52, "<span class=\"fa fa-bell\" aria-hidden=\"true\" style=\"text-align:center\" b-mfkoneiw87></span>");
                if (!IconMenuActive)
                {
                    link.AddMarkupContent(53, "<label b-mfkoneiw87>&nbsp Alerts</label>");
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async void OnInitialized()
        {
            // IconMenuActive starts false, so this first toggle sets it to true and invokes
            // ShowIconMenu with true.
            await ToggleIconMenu();
        }

        private void ToggleNavMenu()
        {
            collapseNavMenu = !collapseNavMenu;
        }

        private async Task ToggleIconMenu()
        {
            // The flag is flipped first and reported second, so the parent always receives the new
            // state: false becomes true and the callback gets true.
            IconMenuActive = !IconMenuActive;
            await ShowIconMenu.InvokeAsync(IconMenuActive);
        }
    }
}
