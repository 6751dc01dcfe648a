/*
 * Bunit tests drive the Blazor account pages. Each test builds a PageContext, sets how its Api
 * answers (a body, a status or a thrown failure), renders a page, fills fields with Type and
 * clicks with Press. It then checks the navigation Path, the requests recorded in Api.Sent and the
 * session values read back with Get. SignedIn gives a context that already holds a session, for
 * the pages that redirect as soon as they render.
 */
using System.Linq;
using System.Net.Http;
using Bunit;
using RestApiTemplate.BlazorClient.Pages;
using RestApiTemplate.BlazorClient.Pages.Account;
using Xunit;
using static RestApiTemplate.Tests.PageContext;

namespace RestApiTemplate.Tests
{
    public class PageTests
    {
        [Fact]
        public void LoginSendsTheRequestStoresTheSessionAndGoesOnByEmailVerified()
        {
            using var context = new PageContext();
            // The reply says the e-mail is not verified, so the page is expected to go on to
            // /emailverif rather than the dashboard.
            context.Api.Body = "{\"token\":\"t1\",\"email_verified\":false,\"username\":\"alice\"}";
            var page = context.Render<Login>();

            Type(page, "Email Address", "alice@example.com");
            Type(page, "Password", "Secret1!");
            Press(page, "Login");

            // The submit runs asynchronously, so this retries until the navigation lands; the
            // checks below run only after it passes.
            page.WaitForAssertion(() => Assert.Equal("/emailverif", context.Path));
            var (request, content) = context.Api.Sent.Single();
            Assert.Equal("http://localhost/auth/login", request.RequestUri.ToString());
            // The form is sent URL-encoded, so '@' becomes %40 and '!' becomes %21.
            Assert.Equal("Email=alice%40example.com&Password=Secret1%21", content);
            // Get returns the stored JSON text, so strings keep their quotes and the boolean is a
            // bare false.
            Assert.Equal("\"t1\"", context.Get("token"));
            Assert.Equal("\"alice\"", context.Get("username"));
            Assert.Equal("false", context.Get("email_verified"));
        }

        [Fact]
        public void LoginShowsTheTextOfAFailedReply()
        {
            using var context = new PageContext();
            context.Api.Status = System.Net.HttpStatusCode.Unauthorized;
            context.Api.Body = "Wrong e-mail or password.";
            var page = context.Render<Login>();

            Type(page, "Email Address", "alice@example.com");
            Type(page, "Password", "Secret1!");
            Press(page, "Login");

            // The page shows the reply text as it is, even with the Unauthorized status.
            page.WaitForAssertion(() => Assert.Equal("Wrong e-mail or password.", page.Find(".error-message").TextContent));
            // After a failed reply no token has been stored.
            Assert.Null(context.Get("token"));
        }

        [Fact]
        public void LoginShowsWhyTheServerCouldNotBeReached()
        {
            using var context = new PageContext();
            context.Api.Failure = new HttpRequestException("Connection refused");
            var page = context.Render<Login>();

            Type(page, "Email Address", "alice@example.com");
            Type(page, "Password", "Secret1!");
            Press(page, "Login");

            // The exception message itself is shown.
            page.WaitForAssertion(() => Assert.Equal("Connection refused", page.Find(".error-message").TextContent));
        }

        [Fact]
        public void RegisterStoresTheNewUnverifiedSessionAndGoesToEmailVerification()
        {
            using var context = new PageContext();
            // The reply carries only a token, so the email and email_verified values checked below
            // must come from the page, not from the reply.
            context.Api.Body = "{\"token\":\"t2\"}";
            var page = context.Render<Register>();

            Type(page, "Username", "alice");
            Type(page, "Full Name", "Alice Smith");
            Type(page, "Email Address", "alice@example.com");
            Type(page, "Password", "Secret1!");
            Press(page, "Create Account");

            page.WaitForAssertion(() => Assert.Equal("/emailverif", context.Path));
            Assert.Equal("http://localhost/auth/register", context.Api.Sent.Single().Request.RequestUri.ToString());
            Assert.Equal("\"t2\"", context.Get("token"));
            Assert.Equal("\"alice@example.com\"", context.Get("email"));
            Assert.Equal("false", context.Get("email_verified"));
        }

        [Fact]
        public void RegisterShowsWhyTheServerCouldNotBeReached()
        {
            using var context = new PageContext();
            context.Api.Failure = new HttpRequestException("Connection refused");
            var page = context.Render<Register>();

            Type(page, "Username", "alice");
            Type(page, "Full Name", "Alice Smith");
            Type(page, "Email Address", "alice@example.com");
            Type(page, "Password", "Secret1!");
            Press(page, "Create Account");

            page.WaitForAssertion(() => Assert.Equal("Connection refused", page.Find(".error-message").TextContent));
        }

        [Fact]
        public void RegisterShowsABadFieldsValidationMessageAndSendsNothing()
        {
            using var context = new PageContext();
            var page = context.Render<Register>();

            // "al" has 2 characters, below the minimum of 5 named in the expected message.
            Type(page, "Username", "al");
            Type(page, "Full Name", "Alice Smith");
            Type(page, "Email Address", "alice@example.com");
            Type(page, "Password", "Secret1!");
            Press(page, "Create Account");

            // Contains is used, so the message may hold more text than this rule.
            Assert.Contains("Username must be a string with a minimum length of 5", page.Find(".error-message").TextContent);
            // Bad input stops the page before any request, and the path stays at "/".
            Assert.Empty(context.Api.Sent);
            Assert.Equal("/", context.Path);
        }

        [Fact]
        public void RegisterSendsASignedInUserOnAndKeepsTheirEmail()
        {
            // Nothing is typed or pressed; the redirect to /dashboard happens during rendering,
            // and the stored email is left in place.
            using var context = SignedIn(true);

            context.Render<Register>();

            Assert.Equal("/dashboard", context.Path);
            Assert.Equal("\"alice@example.com\"", context.Get("email"));
        }

        [Fact]
        public void TheDashboardSendsASignedOutVisitorToLoginOnly()
        {
            using var context = new PageContext();

            context.Render<Dashboard>();

            // With no session, rendering alone moves the visitor to /login.
            Assert.Equal("/login", context.Path);
        }

        [Fact]
        public void WelcomeContinueGoesToTheDashboard()
        {
            using var context = SignedIn(true);
            var page = context.Render<Welcome>();

            Press(page, "Continue");

            Assert.Equal("/dashboard", context.Path);
        }
    }
}
