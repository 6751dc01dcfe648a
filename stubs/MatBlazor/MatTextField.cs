// Stand-in for MatBlazor's MatTextField, which no registry here serves: a labelled input whose input calls ValueChanged.
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MatBlazor
{
    /// <summary>
    /// A &lt;label&gt; holding the Label text and an &lt;input&gt; of the given Type and Class.
    /// Icon, IconTrailing and Outlined are accepted and not drawn.
    /// </summary>
    public class MatTextField<TValue> : ComponentBase
    {
        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public string Type { get; set; } = "text";

        [Parameter]
        public bool Outlined { get; set; }

        [Parameter]
        public bool FullWidth { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Icon { get; set; }

        [Parameter]
        public bool IconTrailing { get; set; }

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public Expression<Func<TValue>> ValueExpression { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "style", FullWidth ? "display: block" : null);
            builder.AddContent(2, Label);
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", Type);
            builder.AddAttribute(5, "class", Class);
            builder.AddAttribute(6, "aria-label", Label);
            builder.AddAttribute(7, "value", BindConverter.FormatValue(Value));
            builder.AddAttribute(8, "oninput", EventCallback.Factory.CreateBinder<TValue>(this, value => ValueChanged.InvokeAsync(value), Value));
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
