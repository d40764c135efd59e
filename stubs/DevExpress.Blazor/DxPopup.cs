// Stand-in for the third-party Blazor popup: a dialog shown while Visible is true, closed by its close button, Escape or its CloseCallback.
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public interface IPopupElementInfo
    {
        EventCallback CloseCallback { get; }
    }

    /// <summary>
    /// Neither class has members, and DxPopup here has no Showing or Shown event that would pass
    /// them. The DevExpress popup raises both events as it opens.
    /// </summary>
    public class PopupShowingEventArgs { }
    public class PopupShownEventArgs { }

    public class DxPopup : ComponentBase, IPopupElementInfo
    {
        [Parameter] public bool AllowResize { get; set; }
        /// <summary>
        /// AllowDrag is never read, so the dialog cannot be moved by dragging its header. In the
        /// DevExpress popup, true makes it draggable.
        /// </summary>
        [Parameter] public bool AllowDrag { get; set; }
        [Parameter] public bool ShowCloseButton { get; set; }
        [Parameter] public bool CloseOnEscape { get; set; }
        [Parameter] public string HeaderText { get; set; }
        [Parameter] public bool ShowFooter { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public SizeMode? SizeMode { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> BodyContentTemplate { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> FooterContentTemplate { get; set; }

        public EventCallback CloseCallback => EventCallback.Factory.Create(this, CloseAsync);

        public async Task CloseAsync()
        {
            Visible = false;
            await VisibleChanged.InvokeAsync(false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "dx-popup-backdrop");
            b.AddAttribute(21, "style", "position:fixed;inset:0;background:rgba(0,0,0,.3);z-index:1050;display:flex;align-items:center;justify-content:center");
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "dx-popup card shadow");
            b.AddAttribute(4, "tabindex", "0");
            b.AddAttribute(5, "style", $"width:{Width};height:{Height};" + (AllowResize ? "resize:both;overflow:auto;" : ""));
            if (CloseOnEscape)
                b.AddAttribute(6, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => e.Key == "Escape" ? CloseAsync() : Task.CompletedTask));
            b.OpenElement(7, "div");
            b.AddAttribute(8, "class", "card-header d-flex justify-content-between align-items-center");
            b.AddContent(9, HeaderText);
            if (ShowCloseButton)
            {
                b.OpenElement(10, "button");
                b.AddAttribute(11, "type", "button");
                b.AddAttribute(12, "class", "btn-close dx-popup-close");
                b.AddAttribute(13, "aria-label", "Close");
                b.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenElement(15, "div");
            b.AddAttribute(16, "class", "dx-popup-body flex-grow-1 overflow-auto");
            if (BodyContentTemplate != null) b.AddContent(17, BodyContentTemplate(this));
            b.CloseElement();
            if (ShowFooter && FooterContentTemplate != null)
            {
                b.OpenElement(18, "div");
                b.AddAttribute(19, "class", "card-footer text-end");
                b.AddContent(20, FooterContentTemplate(this));
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class DxButton : ComponentBase
    {
        [Parameter] public string CssClass { get; set; }
        [Parameter] public ButtonRenderStyle RenderStyle { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> Click { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", ("btn btn-" + RenderStyle.ToString().ToLowerInvariant() + " " + CssClass).Trim());
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => Click.InvokeAsync(e)));
            b.AddContent(4, Text);
            b.CloseElement();
        }
    }
}
