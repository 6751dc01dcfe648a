/*
 * Account-creation page that shares Login's session handling. On start a stored token sends the
 * user onward, and a stored e-mail without a token is blanked. Pressing Create Account sends
 * username, full name, e-mail and password through the injected client. On success it saves the
 * form's e-mail and username, a false "email_verified" flag and the returned token to local
 * storage, then moves to e-mail verification. Failures reach the ErrorMessage component through
 * ErrMessage and ErrVisible, which the render tree reads.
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
    [Route("/register")]
    public class Register : ComponentBase
    {
        [Inject]
        private ILocalStorageService Storage { get; set; }

        [Inject]
        private IClient Client { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        public string Username { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }

        public bool ErrVisible { get; set; }
        public string ErrMessage { get; set; }

        protected override async Task OnInitializedAsync()
        {
            string token = await Storage.GetItemAsync<string>("token");
            string storedEmail = await Storage.GetItemAsync<string>("email");

            if (!string.IsNullOrEmpty(token))
            {
                NavigationManager.NavigateTo(await Storage.GetItemAsync<bool>("email_verified") ? "dashboard" : "emailverif", false);
            }

            else if (!string.IsNullOrEmpty(storedEmail))
            {
                // Writing an empty string turns Login's IsNullOrEmpty check false, so going back
                // to Login from here shows no session-expired message.
                await Storage.SetItemAsync("email", string.Empty);
            }
        }

        /// <summary>
        /// Returns Task, so EventCallback awaits it and renders the page afterwards. A
        /// ValidationException or a failed exchange with the server shows its message; a non-OK
        /// response shows the reply's error text.
        /// </summary>
        protected async Task CreateAccountPressed()
        {
            try
            {
                // The constructor takes Email, FullName, Username, Password, an order that differs
                // from the order the fields are drawn.
                var response = await Client.SendRequest<RegisterResponse>(new RegisterRequest(Email, FullName, Username, Password));

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The username comes from the form, not from the reply; only the token is read
                    // from response.Values.
                    await Storage.SetItemAsync("email", Email);
                    await Storage.SetItemAsync("username", Username);
                    // A new account is stored as unverified, so the start-up checks in Login,
                    // Register and Welcome route this session to emailverif while the flag stays
                    // false.
                    await Storage.SetItemAsync("email_verified", false);
                    await Storage.SetItemAsync("token", response.Values.Token);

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

        /// <summary>
        /// Returns to login without touching storage.
        /// </summary>
        protected void BackPressed()
        {
            NavigationManager.NavigateTo("login", false);
        }

        /// <summary>
        /// The four fields at 10, 30, 50 and 70 each take eleven sequence numbers (70 uses 70–80),
        /// so the error box starts at 90 and the button row at 100.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"mat\">Create Account</h1>");

            // Username and Full Name pass null as type, so no Type attribute is set on those two
            // fields.
            AddTextField(builder, 10, "Username", null, "account-field", "sentiment_satisfied_alt", Username, value => Username = value, () => Username);
            AddTextField(builder, 30, "Full Name", null, "account-field", "person", FullName, value => FullName = value, () => FullName);
            AddTextField(builder, 50, "Email Address", "email", "account-field", "email", Email, value => Email = value, () => Email);
            AddTextField(builder, 70, "Password", "password", "account-lastfield", "lock", Password, value => Password = value, () => Password);

            builder.OpenComponent<ErrorMessage>(90);
            builder.AddAttribute(91, "Visible", ErrVisible);
            builder.AddAttribute(92, "ChildContent", (RenderFragment)(content => content.AddContent(93, ErrMessage)));
            builder.CloseComponent();

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "btn-row");

            builder.OpenComponent<MatButton>(102);
            builder.AddAttribute(103, "Outlined", true);
            builder.AddAttribute(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackPressed));
            builder.AddAttribute(105, "Style", "float: left");
            // AddContent adds text, so "< Back" shows its angle bracket literally instead of being
            // parsed as markup.
            builder.AddAttribute(106, "ChildContent", (RenderFragment)(content => content.AddContent(107, "< Back")));
            builder.CloseComponent();

            // A spacer that grows to fill the row, placing Back and Create Account at opposite
            // ends.
            builder.AddMarkupContent(108, "<div style=\"flex-grow:1;\"></div>");

            builder.OpenComponent<MatButton>(109);
            builder.AddAttribute(110, "Raised", true);
            builder.AddAttribute(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAccountPressed));
            builder.AddAttribute(112, "Style", "float: right");
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(content => content.AddContent(114, "Create Account")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// This is the same builder as in Login. Value, ValueChanged and ValueExpression together
        /// bind the field to a property. The Type slot at sequence+3 stays reserved when skipped,
        /// so the other attributes' numbers never shift between fields with and without a type.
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
            // With this as receiver, the component re-renders after the field writes its value.
            builder.AddAttribute(sequence + 9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(sequence + 10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
