using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RestApiTemplate.BlazorClient.Layouts
{
    /// <summary>
    /// Default layout of the app; renders the page's Body.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "main");
            builder.AddContent(1, Body);
            builder.CloseElement();
        }
    }
}
