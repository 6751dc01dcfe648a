/*
 * Finishes a password reset: the user enters the emailed key and a new password twice. The target
 * account is not typed here. It is read from the "email" entry that ForgottenPassword stores on
 * success, both when gating the page and when sending the request. OnInitializedAsync sends users
 * with no stored email back to forgotpass, and signed-in users on to the dashboard or email
 * verification. SubmitPressed checks the confirmation locally, sends email, key and new password
 * through IClient without an auth token, and goes to login on an OK status.
 */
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
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace RestApiTemplate.BlazorClient.Pages.Account
{
    /// <summary>
    /// Page to fill in the new password for account.
    /// </summary>
    [Layout(typeof(AccountLayout))]
    [Route("/forgotpasscomplete")]
    public class ForgottenPasswordComplete : ComponentBase
    {
        [Inject]
        IClient Client { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        ILocalStorageService Storage { get; set; }

        /// <summary>
        /// The key is sent as typed; nothing on the client checks it against the six digits the
        /// page text mentions.
        /// </summary>
        public string EmailKey { get; set; }

        public string NewPassword { get; set; }

        public string ConfirmNewPassword { get; set; }

        public bool ErrVisible { get; set; }

        public string ErrMessage { get; set; }

        /// <summary>
        /// The two checks are independent: the email check has no else branch, so a stored token is
        /// tested whether or not an email is stored. A user with an email and no token stays on the
        /// form.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            string storedEmail = await Storage.GetItemAsync<string>("email");
            string token = await Storage.GetItemAsync<string>("token");

            if (string.IsNullOrEmpty(storedEmail))
            {
                NavigationManager.NavigateTo("forgotpass");
            }
            // A stored token is treated as a signed-in user, so the reset form is skipped, and the
            // email_verified flag picks between dashboard and emailverif.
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
                // This check runs before storage or the server is touched. For example, "secret1"
                // against "secret2" stops here with the mismatch message, while two untouched
                // fields are both null, compare equal and pass on.
                if (NewPassword != ConfirmNewPassword)
                {
                    ErrMessage = "The new password and its confirmation do not match.";
                    ErrVisible = true;
                    return;
                }

                // The email is reread at submit time rather than kept from initialisation, so
                // whatever ForgottenPassword stored most recently is the reset target.
                string storedEmail = await Storage.GetItemAsync<string>("email");
                // The request carries the stored email, the typed key and the new password; the
                // confirmation stays on the page, and no auth token is set first.
                var response = await Client.SendRequest<ForgottenPasswordCompleteResponse>(new ForgottenPasswordCompleteRequest(storedEmail, EmailKey, NewPassword));

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Success only navigates. The stored email stays in place and no token is
                    // written, so the dashboard gate still requires a normal sign-in at login.
                    NavigationManager.NavigateTo("login");
                }
                else
                {
                    // Any non-OK status shows the server's ErrorText and keeps the key and both
                    // passwords in their fields for another try.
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
        /// Sequence numbers here are local to this method and must stay fixed and increasing for
        /// Blazor's diffing to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"mat\">Reset Password</h1>\r\n\r\n");
            builder.OpenComponent<MatBody1>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                content.AddContent(3, "We've sent you an email containing a 6 digit verification code. Please enter it along with a new password:")));
            builder.CloseComponent();

            builder.OpenElement(4, "p");
            builder.OpenComponent<MatTextField<string>>(5);
            builder.AddAttribute(6, "Label", "6 digit key");
            builder.AddAttribute(7, "Outlined", true);
            builder.AddAttribute(8, "Class", "account-field");
            builder.AddAttribute(9, "Icon", "lock");
            builder.AddAttribute(10, "IconTrailing", true);
            // The key field has no Type attribute set, unlike the two password fields below it.
            builder.AddAttribute(11, "Value", EmailKey);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EmailKey = value));
            builder.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => EmailKey));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(14, "p");
            builder.OpenComponent<MatTextField<string>>(15);
            builder.AddAttribute(16, "Label", "New Password");
            builder.AddAttribute(17, "Type", "password");
            builder.AddAttribute(18, "Outlined", true);
            builder.AddAttribute(19, "Class", "account-lastfield");
            builder.AddAttribute(20, "Value", NewPassword);
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewPassword = value));
            builder.AddAttribute(22, "ValueExpression", (Expression<Func<string>>)(() => NewPassword));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(23, "p");
            builder.OpenComponent<MatTextField<string>>(24);
            builder.AddAttribute(25, "Label", "Confirm New Password");
            builder.AddAttribute(26, "Type", "password");
            builder.AddAttribute(27, "Outlined", true);
            builder.AddAttribute(28, "Class", "account-lastfield");
            builder.AddAttribute(29, "Value", ConfirmNewPassword);
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ConfirmNewPassword = value));
            builder.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => ConfirmNewPassword));
            builder.CloseComponent();
            builder.CloseElement();

            // ErrorMessage always stays in the tree; whether its text appears depends on
            // ErrVisible at the time of each render.
            builder.OpenComponent<ErrorMessage>(32);
            builder.AddAttribute(33, "Visible", ErrVisible);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(content => content.AddContent(35, ErrMessage)));
            builder.CloseComponent();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "btn-row");
            // Resend Email leads back to the forgotten-password page, which sends the e-mail again.
            builder.AddMarkupContent(38, "<a class=\"mat-body2 mtop link\" href=\"forgotpass\">Resend Email</a>\r\n    <div style=\"flex-grow:1;\"></div>");
            builder.OpenComponent<MatButton>(39);
            builder.AddAttribute(40, "Raised", true);
            builder.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitPressed));
            builder.AddAttribute(42, "Style", "float: right");
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(content => content.AddContent(44, "Submit")));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
