// Stand-in for MatBlazor's MatBody1, which no registry here serves: renders its content as a paragraph.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MatBlazor
{
    /// <summary>
    /// Body text as a plain paragraph.
    /// </summary>
    public class MatBody1 : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            builder.AddContent(1, ChildContent);
            builder.CloseElement();
        }
    }
}
