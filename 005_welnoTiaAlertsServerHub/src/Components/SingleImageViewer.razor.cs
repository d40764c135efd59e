/*
 * Displays one image from the imguri parameter with the card-body class, stretched to fill its
 * container's width and height.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace welnoTia.Alerts.ServerHub.Components
{
    public class SingleImageViewer : ComponentBase
    {
        [Parameter]
        public String imguri { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", "card-body");
            builder.AddAttribute(2, "src", imguri);
            builder.AddAttribute(3, "style", "width:100%; height:100%; max-width:100%; max-width:100%");
            builder.CloseElement();
        }

    }
}
