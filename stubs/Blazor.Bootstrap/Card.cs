// Stand-in for Blazor.Bootstrap's Card and CardBody: Bootstrap "card" markup around the child content.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorBootstrap
{
    public class Card : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", ("card " + Class).Trim());
            builder.AddAttribute(2, "style", Style);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }

    public class CardBody : ComponentBase
    {
        [Parameter] public string Style { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-body");
            builder.AddAttribute(2, "style", Style);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
