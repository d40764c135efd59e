/*
 * Renders the /Logs route as a page that shows only a "Logs" heading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace welnoTia.Alerts.ServerHub.Pages
{
    [Route("/Logs")]
    public class Logs : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h3>Logs</h3>");
        }
    }
}
