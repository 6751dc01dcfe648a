/*
 * Collects the emailed verification code from a signed-in user whose email is not yet verified.
 * OnInitializedAsync checks the stored token, email and email_verified flag and sends everyone
 * else away. SubmitPressed sends the bound EmailKey with the stored token through IClient. On an
 * OK response it stores the token the server returns, marks the email verified in local storage
 * and moves to the welcome page. Otherwise the ErrorMessage component shows the error on the next
 * render.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using MatBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using RestApiTemplate.BlazorClient.Layouts;
using RestApiTemplate.BlazorClient.Shared;
using RestApiTemplate.Client;
using RestApiTemplate.Models;
using RestApiTemplate.Models.Request.Auth;
using RestApiTemplate.Models.Response.Auth;

namespace RestApiTemplate.BlazorClient.Pages.Account
{
    /// <summary>
    /// Verification page shown after signing up.
    /// </summary>
    [Layout(typeof(AccountLayout))]
    [Route("/emailverif")]
    public class EmailVerification : ComponentBase
    {
        [Inject]
        IClient Client { get; set; }

        [Inject]
        ILocalStorageService Storage { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        public string EmailKey { get; set; }

        public bool ErrVisible { get; set; }

        public string ErrMessage { get; set; }

        /// <summary>
        /// This is the reverse of the dashboard gate: a missing email or token goes to login, and
        /// an already verified user goes to the dashboard. Only signed-in, unverified users stay on
        /// this page.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            string storedEmail = await Storage.GetItemAsync<string>("email");
            string token = await Storage.GetItemAsync<string>("token");
            bool verified = await Storage.GetItemAsync<bool>("email_verified");

            if (string.IsNullOrEmpty(storedEmail) || string.IsNullOrEmpty(token))
            {
                NavigationManager.NavigateTo("login");
            }
            else if (verified)
            {
                NavigationManager.NavigateTo("dashboard");
            }
        }

        /// <summary>
        /// Returns Task, so EventCallback awaits it and renders the page afterwards.
        /// </summary>
        protected async Task SubmitPressed()
        {
            try
            {
                // The stored token is set on the shared client before sending, so the verification
                // request carries the signed-in user's credentials.
                Client.SetAuthToken(await Storage.GetItemAsync<string>("token"));
                // EmailKey is sent as typed; nothing here checks its length or that it holds only
                // digits.
                var response = await Client.SendRequest<EmailVerificationResponse>(new EmailVerificationRequest(EmailKey));

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Both writes are awaited before navigating, so the welcome page and later
                    // gates read the new token and a true email_verified flag. Without the flag
                    // write, the dashboard gate would send the user straight back here.
                    await Storage.SetItemAsync("token", response.Values.NewToken);
                    await Storage.SetItemAsync("email_verified", true);
                    NavigationManager.NavigateTo("welcome");
                }
                else
                {
                    // Any non-OK status keeps the user on the page with the server's ErrorText
                    // shown and the typed key still in the field.
                    ErrMessage = response.ErrorText;
                    ErrVisible = true;
                }
            }
            // A failed validation, or a server that could not be reached, did not answer in time or
            // sent an unreadable reply, shows its message.
            catch (Exception ex) when (ex is ValidationException || ex is System.Net.Http.HttpRequestException
                || ex is TaskCanceledException || ex is FormatException)
            {
                ErrMessage = ex.Message;
                ErrVisible = true;
            }
        }

        /// <summary>
        /// Sequence numbers start again from zero in each component's BuildRenderTree; they only
        /// need to stay fixed and increasing within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"mat\">Email Verification</h1>\r\n\r\n");
            builder.OpenComponent<MatBody1>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                content.AddContent(3, "We've sent you an email containing a 6 digit verification code. Please enter it in the field below:")));
            builder.CloseComponent();

            builder.OpenElement(4, "p");
            builder.OpenComponent<MatTextField<string>>(5);
            builder.AddAttribute(6, "Label", "6 digit key");
            builder.AddAttribute(7, "Outlined", true);
            builder.AddAttribute(8, "Class", "account-field");
            builder.AddAttribute(9, "Icon", "lock");
            builder.AddAttribute(10, "IconTrailing", true);
            builder.AddAttribute(11, "Value", EmailKey);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EmailKey = value));
            builder.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => EmailKey));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<ErrorMessage>(14);
            builder.AddAttribute(15, "Visible", ErrVisible);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, ErrMessage)));
            builder.CloseComponent();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "btn-row");
            // This row has no Back button, so the spacer alone pushes Submit to the right edge.
            builder.AddMarkupContent(20, "<div style=\"flex-grow:1;\"></div>");
            builder.OpenComponent<MatButton>(21);
            builder.AddAttribute(22, "Raised", true);
            builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitPressed));
            builder.AddAttribute(24, "Style", "float: right");
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, "Submit")));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
