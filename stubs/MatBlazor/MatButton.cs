// Stand-in for MatBlazor's MatButton, which no registry here serves: a plain button whose click calls OnClick.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace MatBlazor
{
    /// <summary>
    /// A plain &lt;button&gt;; Outlined and Raised only pick its class.
    /// </summary>
    public class MatButton : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public bool Outlined { get; set; }

        [Parameter]
        public bool Raised { get; set; }

        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", Raised ? "mat-button raised" : Outlined ? "mat-button outlined" : "mat-button");
            builder.AddAttribute(3, "style", Style);
            builder.AddAttribute(4, "onclick", OnClick);
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }
}
