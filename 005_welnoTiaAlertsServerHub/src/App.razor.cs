/*
 * Builds the root component's render tree by hand: a Router scans this assembly's routable
 * components, a matched route renders through RouteView, and an address with no match renders a
 * LayoutView that wraps a fixed alert paragraph.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using welnoTia.Alerts.ServerHub.Shared;

namespace welnoTia.Alerts.ServerHub
{
    /// <summary>
    /// Root component: routes to the pages of this assembly, with MainLayout as the default layout.
    /// </summary>
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers 0 to 10 are literal and distinct because the renderer diffs
            // frames by them, so computing them or reusing one would break that diff.
            builder.OpenComponent<Router>(0);
            builder.AddAttribute(1, "AppAssembly", typeof(App).Assembly);
            // Found takes the RouteData, so each match renders with its route parameters, and
            // DefaultLayout applies only to pages that name no layout of their own.
            builder.AddAttribute(2, "Found", (RenderFragment<Microsoft.AspNetCore.Components.RouteData>)(routeData => found =>
            {
                found.OpenComponent<RouteView>(3);
                found.AddAttribute(4, "RouteData", routeData);
                found.AddAttribute(5, "DefaultLayout", typeof(MainLayout));
                found.CloseComponent();
            }));
            builder.AddAttribute(6, "NotFound", (RenderFragment)(notFound =>
            {
                notFound.OpenComponent<LayoutView>(7);
                notFound.AddAttribute(8, "Layout", typeof(MainLayout));
                notFound.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(10, "<p role=\"alert\">Sorry, there's nothing at this address.</p>");
                }));
                notFound.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
