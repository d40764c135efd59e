/*
 * Serves the root route: it renders only a page title of "Index" and, while initializing, sends
 * the user on to the Servers page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace welnoTia.Alerts.ServerHub.Pages
{
    [Route("/")]
    public class Index : ComponentBase
    {
        [Inject]
        NavigationManager NavManager { get; set; } = null!;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "Index");
            }
            ));
            __builder.CloseComponent();
        }
        protected override void OnInitialized()
        {
            // Passing false for forceLoad keeps the navigation inside the running Blazor app
            // instead of reloading the whole page from the server.
            NavManager.NavigateTo("/Servers", false);
        }
    }
}
