/*
 * Lets a signed-in user with a verified email change their password. OnInitializedAsync reads the
 * token, email and email_verified entries from browser local storage and sends users who may not
 * be here to another page. BuildRenderTree binds three password fields to OldPassword, NewPassword
 * and ConfirmNewPassword and wires up the two buttons. SubmitPressed checks the confirmation
 * locally, then sends the old and new password with the stored token through IClient. An OK status
 * returns the user to the dashboard; any other result fills ErrMessage and ErrVisible, which the
 * ErrorMessage component shows on the next render.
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
    /// Page for changing the user's password
    /// </summary>
    [Layout(typeof(AccountLayout))]
    [Route("/changepassword")]
    public class ChangePassword : ComponentBase
    {
        /// <summary>
        /// Blazor's dependency injection sets these non-public properties before the lifecycle
        /// methods run, so OnInitializedAsync and the handlers can use them directly.
        /// </summary>
        [Inject]
        IClient Client { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        ILocalStorageService Storage { get; set; }

        /// <summary>
        /// Bound two-way to the old-password field; it stays null until the user types, and it is
        /// sent to the server exactly as typed.
        /// </summary>
        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        public string ConfirmNewPassword { get; set; }

        /// <summary>
        /// ErrVisible and ErrMessage are always set together, on a local mismatch, a non-OK
        /// response or a caught exception. Nothing here sets ErrVisible back to false, so a message
        /// stays shown until the page is left or a later error replaces its text.
        /// </summary>
        public bool ErrVisible { get; set; }

        public string ErrMessage { get; set; }

        /// <summary>
        /// Same gate as the dashboard: without a token and email the user goes to login, else if the
        /// email is unverified to email verification.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            string token = await Storage.GetItemAsync<string>("token");
            string storedEmail = await Storage.GetItemAsync<string>("email");
            bool verified = await Storage.GetItemAsync<bool>("email_verified");

            // The token and email check comes first, so a user missing either goes to login
            // whatever the verified flag says. Only a user who has both but a false flag goes to
            // emailverif, and a user with both and a true flag stays here.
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
        /// Returns Task, so EventCallback awaits it and renders the page afterwards.
        /// </summary>
        protected async Task SubmitPressed()
        {
            try
            {
                // This is plain string comparison before any storage read or network call. For
                // example, "abc" against "abd" stops here with the mismatch message, while two
                // untouched fields are both null, compare equal and pass on.
                if (NewPassword != ConfirmNewPassword)
                {
                    ErrMessage = "The new password and its confirmation do not match.";
                    ErrVisible = true;
                    return;
                }

                // The token is reread from storage on each submit and set on the shared client, so
                // the change request goes out with the user's current token.
                Client.SetAuthToken(await Storage.GetItemAsync<string>("token"));
                // The request carries only the old and new password; the confirmation never leaves
                // the page.
                var response = await Client.SendRequest<ChangePasswordResponse>(new ChangePasswordRequest(OldPassword, NewPassword));

                // Only 200 OK counts as success. Any other status, including other 2xx codes,
                // shows the server's ErrorText and keeps the typed values.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    NavigationManager.NavigateTo("dashboard");
                }
                else
                {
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
        /// Leaves for the dashboard without sending anything; the typed passwords are dropped with
        /// the page.
        /// </summary>
        protected void BackPressed()
        {
            NavigationManager.NavigateTo("dashboard");
        }

        /// <summary>
        /// Each integer is the render-tree sequence number Blazor uses to match frames between
        /// renders. They are fixed literals in increasing order, so a new frame takes an unused
        /// number rather than shifting the others.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"mat\">Change Password</h1>\r\n\r\n");
            builder.OpenComponent<MatBody1>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                content.AddContent(3, "Enter your old password below along with a new password to change it.")));
            builder.CloseComponent();

            builder.OpenElement(4, "p");
            builder.OpenComponent<MatTextField<string>>(5);
            builder.AddAttribute(6, "Label", "Old Password");
            builder.AddAttribute(7, "Type", "password");
            builder.AddAttribute(8, "Outlined", true);
            builder.AddAttribute(9, "Class", "account-lastfield");
            builder.AddAttribute(10, "Icon", "lock");
            builder.AddAttribute(11, "IconTrailing", true);
            builder.AddAttribute(12, "Value", OldPassword);
            // ValueChanged writes the typed text back to OldPassword, and ValueExpression points
            // at the same property so the field can identify what it is bound to. Together with
            // Value they form the two-way binding.
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => OldPassword = value));
            builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => OldPassword));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "p");
            builder.OpenComponent<MatTextField<string>>(16);
            builder.AddAttribute(17, "Label", "New Password");
            builder.AddAttribute(18, "Type", "password");
            builder.AddAttribute(19, "Outlined", true);
            builder.AddAttribute(20, "Class", "account-lastfield");
            builder.AddAttribute(21, "Value", NewPassword);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewPassword = value));
            builder.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => NewPassword));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(24, "p");
            builder.OpenComponent<MatTextField<string>>(25);
            builder.AddAttribute(26, "Label", "Confirm New Password");
            builder.AddAttribute(27, "Type", "password");
            builder.AddAttribute(28, "Outlined", true);
            builder.AddAttribute(29, "Class", "account-lastfield");
            builder.AddAttribute(30, "Value", ConfirmNewPassword);
            builder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ConfirmNewPassword = value));
            builder.AddAttribute(32, "ValueExpression", (Expression<Func<string>>)(() => ConfirmNewPassword));
            builder.CloseComponent();
            builder.CloseElement();

            // The error block is always in the tree; its Visible parameter decides whether the
            // current ErrMessage is displayed.
            builder.OpenComponent<ErrorMessage>(33);
            builder.AddAttribute(34, "Visible", ErrVisible);
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddContent(36, ErrMessage)));
            builder.CloseComponent();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "btn-row");
            builder.OpenComponent<MatButton>(39);
            builder.AddAttribute(40, "Outlined", true);
            // Back and Submit sit at opposite ends of the row, with the flex-grow spacer between
            // them taking the free width.
            builder.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackPressed));
            builder.AddAttribute(42, "Style", "float: left");
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(content => content.AddContent(44, "< Back")));
            builder.CloseComponent();
            builder.AddMarkupContent(45, "<div style=\"flex-grow:1;\"></div>");
            builder.OpenComponent<MatButton>(46);
            builder.AddAttribute(47, "Raised", true);
            builder.AddAttribute(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitPressed));
            builder.AddAttribute(49, "Style", "float: right");
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(content => content.AddContent(51, "Submit")));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
