/*
 * Renders the /Settings route as a page that shows a single "Settings" heading.
 */
using welnoTia.Alerts.Shared.Managers;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace welnoTia.Alerts.ServerHub.Pages
{
    [Route("/Settings")]
    public class Settings : ComponentBase
    {
        /// <summary>
        /// Filled by dependency injection when the component is created. If no MasterManager
        /// service is registered, Blazor throws instead of leaving the property null.
        /// </summary>
        [Inject]
        MasterManager master { get; set; } = null!;
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)

        {
            __builder.AddMarkupContent(0, "<h3>Settings</h3>");
        }

        protected override async Task OnInitializedAsync()
        {
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            var methodN = "OnAfterRenderAsync";
            try
            {
                firstRender = false;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
