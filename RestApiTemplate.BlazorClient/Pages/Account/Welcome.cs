/*
 * Landing page after registration. On start it checks the stored session, sending a user without a
 * token or e-mail to login and an unverified one to e-mail verification. Otherwise it shows a
 * greeting with a Continue button that leads to the dashboard.
 */
using System.Threading.Tasks;
using Blazored.LocalStorage;
using MatBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using RestApiTemplate.BlazorClient.Layouts;
using RestApiTemplate.Client;

namespace RestApiTemplate.BlazorClient.Pages.Account
{
    [Layout(typeof(AccountLayout))]
    [Route("/welcome")]
    public class Welcome : ComponentBase
    {
        [Inject]
        private ILocalStorageService Storage { get; set; }

        [Inject]
        private IClient Client { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        protected override async Task OnInitializedAsync()
        {
            string storedEmail = await Storage.GetItemAsync<string>("email");
            string token = await Storage.GetItemAsync<string>("token");
            var emailVerified = await Storage.GetItemAsync<bool>("email_verified");
            
            // The missing-session test comes first, so the verified flag only decides anything
            // when both token and e-mail are non-empty; a verified user with both stays on this
            // page.
            if(string.IsNullOrEmpty(token) || string.IsNullOrEmpty(storedEmail))
            {
                NavigationManager.NavigateTo("login", false);
            }
            else if(!emailVerified)
            {
                NavigationManager.NavigateTo("emailverif", false);
            }
        }

        protected void ContinuePressed()
        {
            // Goes to the dashboard without checking storage again; only OnInitializedAsync routes
            // away a user without a verified session.
            NavigationManager.NavigateTo("dashboard", false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"mat\">Welcome</h1>");

            builder.OpenComponent<MatBody1>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, "Thank you for registering! Welcome to RestApiTemplate Blazor Sample. Press the Continue button below to go to your dashboard.")));
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "btn-row");
            // An empty div that grows to fill the row, pushing Continue to the right end.
            builder.AddMarkupContent(12, "<div style=\"flex-grow:1;\"></div>");

            builder.OpenComponent<MatButton>(13);
            builder.AddAttribute(14, "Raised", true);
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ContinuePressed));
            builder.AddAttribute(16, "Style", "float: right");
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(18, "Continue")));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
