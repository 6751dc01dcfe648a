/*
 * Renders a red paragraph with the class error-message around ChildContent, or nothing at all
 * while Visible is false. A page can therefore keep the component in place and only switch
 * Visible.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RestApiTemplate.BlazorClient.Shared
{
    /// <summary>
    /// Shows its content as an error only while Visible is true.
    /// </summary>
    public class ErrorMessage : ComponentBase
    {
        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Visible)
            {
                builder.OpenElement(0, "p");
                // HandlerTests find the shown message through this class, with the selector
                // .error-message.
                builder.AddAttribute(1, "class", "error-message");
                builder.AddAttribute(2, "style", "color: red");
                builder.AddContent(3, ChildContent);
                builder.CloseElement();
            }
        }
    }
}
