/*
 * Login page for the account area. On start it reads the saved session from browser local storage
 * and either sends a signed-in user onward or flags an expired session; otherwise it shows an
 * e-mail and password form. Pressing Login sends the credentials through the injected client. A
 * successful reply is saved under the keys "email", "username", "token" and "email_verified", and
 * the user goes to the dashboard or to e-mail verification. The handlers change the field values,
 * the error text and its visibility, and the render tree reads them.
 */
using System;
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
using RestApiTemplate.Models.Request.Auth;
using RestApiTemplate.Models.Response.Auth;

namespace RestApiTemplate.BlazorClient.Pages.Account
{
    [Layout(typeof(AccountLayout))]
    [Route("/login")]
    public class Login : ComponentBase
    {
        [Inject]
        private ILocalStorageService Storage { get; set; }

        [Inject]
        private IClient Client { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        public string Email { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Both are read by BuildRenderTree into the ErrorMessage component. Only
        /// OnInitializedAsync and LoginPressed set them, and nothing in this class resets
        /// ErrVisible to false.
        /// </summary>
        public bool ErrVisible { get; set; }
        public string ErrMessage { get; set; }

        /// <summary>
        /// Decides from storage alone, without a server call, whether a session exists: a non-empty
        /// "token" means the user is treated as signed in.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            string token = await Storage.GetItemAsync<string>("token");
            string storedEmail = await Storage.GetItemAsync<string>("email");

            if (!string.IsNullOrEmpty(token))
            {
                // Passing false asks NavigationManager for in-app navigation without a full page
                // reload; the relative path is resolved against the app's base URI.
                NavigationManager.NavigateTo(await Storage.GetItemAsync<bool>("email_verified") ? "dashboard" : "emailverif", false);
            }

            // A stored e-mail with no token means the session has expired.
            else if (!string.IsNullOrEmpty(storedEmail))
            {
                ErrMessage = "Your session has expired, please login again.";
                ErrVisible = true;
            }
        }

        /// <summary>
        /// Returns Task, so EventCallback awaits it and renders the page afterwards. Validation errors
        /// and a failed exchange with the server are shown; anything else thrown by the request or
        /// storage is not handled in this method.
        /// </summary>
        protected async Task LoginPressed()
        {
            try
            {
                // LoginRequest gets the raw property values, which are still null for a field the
                // user never edited.
                var response = await Client.SendRequest<LoginResponse>(new LoginRequest(Email, Password));

                // A non-OK status writes nothing and shows the reply's error text.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Each write is awaited before navigating, so the next page finds all four
                    // keys; Welcome, for one, reads "email", "token" and "email_verified" when it
                    // starts.
                    await Storage.SetItemAsync("email", Email);
                    await Storage.SetItemAsync("username", response.Values.Username);
                    await Storage.SetItemAsync("token", response.Values.Token);
                    await Storage.SetItemAsync("email_verified", response.Values.EmailVerified);

                    if(response.Values.EmailVerified)
                        NavigationManager.NavigateTo("dashboard", false);
                    else
                        NavigationManager.NavigateTo("emailverif", false);
                }
                else
                {
                    ErrMessage = response.ErrorText;
                    ErrVisible = true;
                }
            }
            // A failed validation, or a server that could not be reached, did not answer in time or
            // sent an unreadable reply, shows its message.
            catch (Exception ex) when (ex is System.ComponentModel.DataAnnotations.ValidationException || ex is System.Net.Http.HttpRequestException
                || ex is TaskCanceledException || ex is FormatException)
            {
                ErrMessage = ex.Message;
                ErrVisible = true;
            }
        }

        protected void CreateAccountPressed()
        {
            NavigationManager.NavigateTo("register", false);
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match nodes between renders.
        /// AddTextField uses eleven numbers from its start, so the fields at 10 and 30 take 10–20
        /// and 30–40, and the error box can begin at 50 without overlap.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"mat\">Login</h1>");

            // The setter lambda and getter expression together do what @bind-Value would: the
            // field shows Email, writes edits back into it and receives an expression naming it.
            AddTextField(builder, 10, "Email Address", "email", "account-field", "email", Email, value => Email = value, () => Email);
            AddTextField(builder, 30, "Password", "password", "account-lastfield", "lock", Password, value => Password = value, () => Password);

            builder.OpenComponent<ErrorMessage>(50);
            builder.AddAttribute(51, "Visible", ErrVisible);
            builder.AddAttribute(52, "ChildContent", (RenderFragment)(content => content.AddContent(53, ErrMessage)));
            builder.CloseComponent();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "btn-row");

            builder.OpenComponent<MatButton>(62);
            builder.AddAttribute(63, "Outlined", true);
            builder.AddAttribute(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAccountPressed));
            builder.AddAttribute(65, "ChildContent", (RenderFragment)(content => content.AddContent(66, "Create Account")));
            builder.CloseComponent();

            // An empty div that grows to fill the row, pushing the Login button to the far end.
            builder.AddMarkupContent(67, "<div style=\"flex-grow:1;\"></div>");

            builder.OpenComponent<MatButton>(68);
            builder.AddAttribute(69, "Raised", true);
            builder.AddAttribute(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoginPressed));
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(content => content.AddContent(72, "Login")));
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(80, "<a class=\"mat-body2 mtop link\" href=\"forgotpass\">Forgotten Password</a>");
        }

        /// <summary>
        /// Wraps one MatTextField&lt;string&gt; in a p. When type is null the Type attribute is
        /// left out, but its number start+3 stays reserved so every other attribute keeps the same
        /// sequence number either way.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string type, string cssClass, string icon,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenElement(sequence, "p");
            builder.OpenComponent<MatTextField<string>>(sequence + 1);
            builder.AddAttribute(sequence + 2, "Label", label);
            if (type != null)
                builder.AddAttribute(sequence + 3, "Type", type);
            builder.AddAttribute(sequence + 4, "FullWidth", true);
            builder.AddAttribute(sequence + 5, "Class", cssClass);
            builder.AddAttribute(sequence + 6, "Icon", icon);
            builder.AddAttribute(sequence + 7, "IconTrailing", true);
            builder.AddAttribute(sequence + 8, "Value", value);
            // Creating the callback with this as receiver makes the component re-render after
            // setValue has stored the new text.
            builder.AddAttribute(sequence + 9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(sequence + 10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
