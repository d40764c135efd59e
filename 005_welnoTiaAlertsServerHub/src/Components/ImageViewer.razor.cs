/*
 * Renders a list of image URIs as a Bootstrap carousel and starts it through a JavaScript module.
 * BuildRenderTree emits one indicator button and one slide per URI. The component's UUID is the
 * carousel's element id and the target of every button. After each render the module is imported
 * once and kept in JsRef, and its startCarousel function is called with the same UUID;
 * DisposeAsync releases the module. Errors during start-up are logged rather than thrown.
 */
using welnoTia.Alerts.Shared.Managers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Linq;

namespace welnoTia.Alerts.ServerHub.Components
{
    public class ImageViewer : ComponentBase, IAsyncDisposable
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        private IJSObjectReference JsRef;

        [Parameter]
        public List<string> imguris { get; set; }
        /// <summary>
        /// A fresh Guid per component instance, so several viewers on one page each target only
        /// their own carousel.
        /// </summary>
        public Guid UUID { get; set; } = Guid.NewGuid();

        private string ClassName = "ImageViewer";

        private int currentcounter = 0;

        //Injection
        [Inject]
        private MasterManager master { get; set; } = null!;

        private string activeuri = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", UUID);
            builder.AddAttribute(2, "class", "carousel slide");
            builder.AddAttribute(3, "data-bs-ride", "carousel");
            builder.AddAttribute(4, "data-bs-wrap", "true");
            // The carousel advances every 600 ms, wraps from the last slide to the first, and
            // keeps cycling on hover.
            builder.AddAttribute(5, "data-bs-interval", "600");
            builder.AddAttribute(6, "data-bs-pause", "false");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "carousel-indicators");
            for (int index = 0; index < imguris.Count; index++)
            {
                currentcounter = index;
                activeuri = imguris[index];
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "type", "button");
                builder.AddAttribute(11, "data-bs-target", "#" + UUID);
                // Slide positions are zero-based, matching the loop index, so the third button has
                // slide-to 2 and the label "Image 2".
                builder.AddAttribute(12, "data-bs-slide-to", index);
                // Only the first indicator starts active, with the first slide.
                builder.AddAttribute(13, "class", index == 0 ? "active" : null);
                builder.AddAttribute(14, "aria-current", index == 0 ? "true" : null);
                builder.AddAttribute(15, "aria-label", "Image " + index.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n\t");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "carousel-inner");
            foreach (string uri in imguris)
            {
                builder.OpenElement(19, "div");
                // The slide whose URI equals the first URI starts active. With no URIs the loop
                // body never runs, so First is not called on an empty list.
                builder.AddAttribute(20, "class", "carousel-item " + (uri == imguris.First() ? "active" : ""));
                builder.OpenElement(21, "img");
                builder.AddAttribute(22, "src", uri);
                builder.AddAttribute(23, "alt");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n\t");

            // The previous and next controls are written as raw markup with the UUID spliced in,
            // so they target the same carousel id as the indicators.
            builder.AddMarkupContent(25, "<button class=\"carousel-control-prev\" type=\"button\" data-bs-target=\"#" + UUID + "\" data-bs-slide=\"prev\"><span class=\"carousel-control-prev-icon\" aria-hidden=\"true\"></span>\r\n\t\t<span class=\"visually-hidden\">Previous</span></button>\r\n\t");
            builder.AddMarkupContent(26, "<button class=\"carousel-control-next\" type=\"button\" data-bs-target=\"#" + UUID + "\" data-bs-slide=\"next\"><span class=\"carousel-control-next-icon\" aria-hidden=\"true\"></span>\r\n\t\t<span class=\"visually-hidden\">Next</span></button>");
            builder.CloseElement();
        }

        /// <summary>
        /// Runs on every render, not only the first: the module is imported once and startCarousel is
        /// called again each time.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            string MethodName = "OnAfterRenderAsync";
            try
            {
                JsRef ??= await JS.InvokeAsync<IJSObjectReference>("import", "./Components/ImageViewer.razor.js");
                await JsRef.InvokeVoidAsync("startCarousel", UUID);
            }
            catch (Exception ex)
            {
                // If MasterManager was injected, the error goes to its client logger and the
                // method returns. Otherwise only the message is written to the console.
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, ClassName, MethodName, false);
                    return;
                }
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Releases the module reference if one was imported; a render that never reached the
        /// import leaves JsRef null.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                if (JsRef != null) await JsRef.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // The browser has gone, and the module's reference with it.
            }
        }

    }
}
