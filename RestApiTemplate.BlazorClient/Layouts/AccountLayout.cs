using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RestApiTemplate.BlazorClient.Layouts
{
    /// <summary>
    /// Layout of the account pages: the page alone, in one narrow column.
    /// </summary>
    public class AccountLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "account");
            builder.AddAttribute(2, "style", "max-width: 400px; margin: auto");
            builder.AddContent(3, Body);
            builder.CloseElement();
        }
    }
}
