/*
 * Starts a password reset for a user who is not signed in. OnInitializedAsync sends anyone with a
 * stored token to the dashboard or to email verification, so only signed-out users see the form.
 * SubmitPressed sends the typed Email through IClient without setting an auth token. On an OK
 * response the email is saved under the shared "email" local-storage key, and the user moves to
 * forgotpasscomplete, where that entry becomes the reset target. Otherwise the error is shown
 * through the ErrorMessage component.
 */
using Blazored.LocalStorage;
using MatBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using RestApiTemplate.BlazorClient.Layouts;
using RestApiTemplate.BlazorClient.Shared;
using RestApiTemplate.Client;
using RestApiTemplate.Models.Request.Auth;
using RestApiTemplate.Models.Response.Auth;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace RestApiTemplate.BlazorClient.Pages.Account
{
    /// <summary>
    /// Page to allow the user to reset their password.
    /// Initiates the auth key sent to user's email.
    /// </summary>
    [Layout(typeof(AccountLayout))]
    [Route("/forgotpass")]
    public class ForgottenPassword : ComponentBase
    {
        [Inject]
        IClient Client { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        ILocalStorageService Storage { get; set; }

        public string Email { get; set; }

        public bool ErrVisible { get; set; }

        public string ErrMessage { get; set; }

        /// <summary>
        /// Only the token decides whether the user leaves. The email_verified flag is read only
        /// when a token exists, choosing dashboard if it is true and emailverif if not. Without a
        /// token the page stays, whatever email is stored.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            string token = await Storage.GetItemAsync<string>("token");

            if (!string.IsNullOrEmpty(token))
            {
                bool verified = await Storage.GetItemAsync<bool>("email_verified");

                if (verified)
                {
                    NavigationManager.NavigateTo("dashboard");
                }
                else
                {
                    NavigationManager.NavigateTo("emailverif");
                }
            }
        }

        /// <summary>
        /// Returns Task, so EventCallback awaits it and renders the page afterwards.
        /// </summary>
        protected async Task SubmitPressed()
        {
            try
            {
                // Unlike the signed-in pages, this page does not call SetAuthToken before sending,
                // so the request depends only on the typed email.
                var response = await Client.SendRequest<ForgottenPasswordResponse>(new ForgottenPasswordRequest(Email));

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // ForgottenPasswordComplete reads the stored e-mail as the reset target.
                    await Storage.SetItemAsync("email", Email);
                    // Storing only the email leaves the token absent, so the dashboard gate would
                    // still send the user to login. The email alone is enough to get past
                    // ForgottenPasswordComplete's own check.
                    NavigationManager.NavigateTo("forgotpasscomplete");
                }
                else
                {
                    // On a non-OK status nothing is written to storage; any email stored earlier
                    // is left as it was.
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
        /// Back always goes to login rather than to the previous page in the browser history.
        /// </summary>
        protected void BackPressed()
        {
            NavigationManager.NavigateTo("login");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"mat\">Forgotten Password</h1>\r\n\r\n");
            builder.OpenComponent<MatBody1>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                content.AddContent(3, "Enter your email address below and we'll send you an email so you can reset your password.")));
            builder.CloseComponent();

            builder.OpenElement(4, "p");
            builder.OpenComponent<MatTextField<string>>(5);
            builder.AddAttribute(6, "Label", "Email Address");
            // The email input type affects only how the browser presents the field; the value
            // still reaches SubmitPressed as a plain string.
            builder.AddAttribute(7, "Type", "email");
            builder.AddAttribute(8, "Outlined", true);
            builder.AddAttribute(9, "Class", "account-field");
            builder.AddAttribute(10, "Icon", "email");
            builder.AddAttribute(11, "IconTrailing", true);
            builder.AddAttribute(12, "Value", Email);
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Email = value));
            builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => Email));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<ErrorMessage>(15);
            builder.AddAttribute(16, "Visible", ErrVisible);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(18, ErrMessage)));
            builder.CloseComponent();

            // Back sits on the left and Submit on the right, separated by the flex-grow spacer in
            // the middle of the row.
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "btn-row");
            builder.OpenComponent<MatButton>(21);
            builder.AddAttribute(22, "Outlined", true);
            builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackPressed));
            builder.AddAttribute(24, "Style", "float: left");
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, "< Back")));
            builder.CloseComponent();
            builder.AddMarkupContent(27, "<div style=\"flex-grow:1;\"></div>");
            builder.OpenComponent<MatButton>(28);
            builder.AddAttribute(29, "Raised", true);
            builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitPressed));
            builder.AddAttribute(31, "Style", "float: right");
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(content => content.AddContent(33, "Submit")));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
