/*
 * Landing page for a signed-in user with a verified email. OnInitializedAsync applies the same
 * local-storage gate as ChangePassword, and the render output is fixed markup with a link to the
 * change-password page.
 */
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using RestApiTemplate.BlazorClient.Layouts;
using RestApiTemplate.Client;

namespace RestApiTemplate.BlazorClient.Pages
{
    /// <summary>
    /// The dashboard of the Blazor client.
    /// </summary>
    [Layout(typeof(MainLayout))]
    [Route("/dashboard")]
    public class Dashboard : ComponentBase
    {
        [Inject]
        IClient Client { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        ILocalStorageService Storage { get; set; }

        /// <summary>
        /// A missing token or email sends the user to login; otherwise an unverified flag sends
        /// them to email verification.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            string token = await Storage.GetItemAsync<string>("token");
            string storedEmail = await Storage.GetItemAsync<string>("email");
            // All three reads finish before either check runs, and only the branch order decides
            // the result: a missing token or email wins over the flag.
            bool verified = await Storage.GetItemAsync<bool>("email_verified");

            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(storedEmail))
            {
                NavigationManager.NavigateTo("login");
            }
            else if (!verified)
            {
                NavigationManager.NavigateTo("emailverif");
            }
        }

        /// <summary>
        /// Both frames are static markup, so every render produces the same output. The link uses
        /// the absolute path /changepassword, while the gate navigates with relative names such as
        /// "login", which NavigationManager resolves against the app's base URI.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Dashboard</h3>\r\n\r\n");
            builder.AddMarkupContent(1, "<p>\r\n    <a href=\"/changepassword\">Click here to change your password.</a>\r\n</p>");
        }
    }
}
