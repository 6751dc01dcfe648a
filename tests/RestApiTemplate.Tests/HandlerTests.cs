/*
 * bUnit tests of the Submit handlers on four account pages. Each test renders a page in a
 * PageContext, types into inputs found by their label and presses Submit. It then checks three
 * things: the path navigated to, the single request FakeApi recorded, and what the page stored.
 * The tests cover three cases: a successful submit, a request that throws, whose message must
 * appear in .error-message, and a password mismatch, which must send nothing. WaitForAssertion is
 * used wherever the check depends on the request finishing.
 */
using System.Linq;
using System.Net.Http;
using Bunit;
using RestApiTemplate.BlazorClient.Pages.Account;
using Xunit;
using static RestApiTemplate.Tests.PageContext;

namespace RestApiTemplate.Tests
{
    /// <summary>
    /// The Submit handlers of e-mail verification, forgotten password, its completion and change
    /// password.
    /// </summary>
    public class HandlerTests
    {
        [Fact]
        public void EmailVerificationSendsTheKeyWithTheSessionAndStoresTheNewToken()
        {
            // The session holds token t1, the address and email_verified set to false.
            using var context = SignedIn(false);
            // The reply supplies new_token, which the page is expected to store in place of t1.
            context.Api.Body = "{\"new_token\":\"t2\"}";
            var page = context.Render<EmailVerification>();

            Type(page, "6 digit key", "042917");
            Press(page, "Submit");

            // The handler finishes asynchronously after the request. WaitForAssertion retries
            // until the page has navigated to /welcome.
            page.WaitForAssertion(() => Assert.Equal("/welcome", context.Path));
            var (request, content) = context.Api.Sent.Single();
            Assert.Equal("http://localhost/auth/email-verification", request.RequestUri.ToString());
            // The request carries the stored session token as a Bearer header.
            Assert.Equal("Bearer t1", request.Headers.Authorization.ToString());
            Assert.Equal("EmailVerifKey=042917", content);
            // Storage holds JSON text, so the new token reads back quoted and the flag reads back
            // as true.
            Assert.Equal("\"t2\"", context.Get("token"));
            Assert.Equal("true", context.Get("email_verified"));
        }

        [Fact]
        public void EmailVerificationShowsWhyTheServerCouldNotBeReached()
        {
            using var context = SignedIn(false);
            // The handler throws on send, so no reply is read. The page must show the exception's
            // message.
            context.Api.Failure = new HttpRequestException("Connection refused");
            var page = context.Render<EmailVerification>();

            Type(page, "6 digit key", "042917");
            Press(page, "Submit");

            // The assertion is retried until the message is rendered after the failed request.
            page.WaitForAssertion(() => Assert.Equal("Connection refused", page.Find(".error-message").TextContent));
        }

        [Fact]
        public void ForgottenPasswordSendsTheEmailAndStoresItAsTheResetTarget()
        {
            // A fresh context with nothing in storage, since this page is used without a session.
            using var context = new PageContext();
            var page = context.Render<ForgottenPassword>();

            Type(page, "Email Address", "alice@example.com");
            Press(page, "Submit");

            page.WaitForAssertion(() => Assert.Equal("/forgotpasscomplete", context.Path));
            var (request, content) = context.Api.Sent.Single();
            Assert.Equal("http://localhost/auth/forgotten-password", request.RequestUri.ToString());
            Assert.Equal("Email=alice%40example.com", content);
            // The address is kept in storage. The completion page reads it from there, as the next
            // test shows by setting email before rendering.
            Assert.Equal("\"alice@example.com\"", context.Get("email"));
        }

        [Fact]
        public void ForgottenPasswordShowsWhyTheServerCouldNotBeReached()
        {
            using var context = new PageContext();
            context.Api.Failure = new HttpRequestException("Connection refused");
            var page = context.Render<ForgottenPassword>();

            Type(page, "Email Address", "alice@example.com");
            Press(page, "Submit");

            page.WaitForAssertion(() => Assert.Equal("Connection refused", page.Find(".error-message").TextContent));
        }

        [Fact]
        public void ForgottenPasswordCompleteSendsTheStoredEmailKeyAndNewPassword()
        {
            using var context = new PageContext();
            // Only the address is stored here, because the completion page takes it from storage
            // rather than from an input.
            context.Set("email", "alice@example.com");
            var page = context.Render<ForgottenPasswordComplete>();

            Type(page, "6 digit key", "042917");
            Type(page, "New Password", "Secret2!");
            Type(page, "Confirm New Password", "Secret2!");
            Press(page, "Submit");

            page.WaitForAssertion(() => Assert.Equal("/login", context.Path));
            var (request, content) = context.Api.Sent.Single();
            Assert.Equal("http://localhost/auth/forgotten-password/complete", request.RequestUri.ToString());
            // The fields follow the order the request model declares them in. The confirmation
            // field is not sent.
            Assert.Equal("Email=alice%40example.com&EmailVerifKey=042917&NewPassword=Secret2%21", content);
        }

        [Fact]
        public void ForgottenPasswordCompleteSendsNothingWhenTheNewPasswordsDiffer()
        {
            using var context = new PageContext();
            context.Set("email", "alice@example.com");
            var page = context.Render<ForgottenPasswordComplete>();

            Type(page, "6 digit key", "042917");
            Type(page, "New Password", "Secret2!");
            Type(page, "Confirm New Password", "Secret3!");
            Press(page, "Submit");

            // No waiting is needed: the mismatch is caught before any request, so the message is
            // present right after the click.
            Assert.Equal("The new password and its confirmation do not match.", page.Find(".error-message").TextContent);
            // The empty Sent list proves that no request went out.
            Assert.Empty(context.Api.Sent);
        }

        [Fact]
        public void ForgottenPasswordCompleteShowsWhyTheServerCouldNotBeReached()
        {
            using var context = new PageContext();
            context.Set("email", "alice@example.com");
            context.Api.Failure = new HttpRequestException("Connection refused");
            var page = context.Render<ForgottenPasswordComplete>();

            Type(page, "6 digit key", "042917");
            Type(page, "New Password", "Secret2!");
            Type(page, "Confirm New Password", "Secret2!");
            Press(page, "Submit");

            // The same failure path as on the other pages: the exception's message is shown in
            // .error-message.
            page.WaitForAssertion(() => Assert.Equal("Connection refused", page.Find(".error-message").TextContent));
        }

        [Fact]
        public void ChangePasswordSendsBothPasswordsWithTheSession()
        {
            // A verified session, with token t1, for the change-password page.
            using var context = SignedIn(true);
            var page = context.Render<ChangePassword>();

            Type(page, "Old Password", "Secret1!");
            Type(page, "New Password", "Secret2!");
            Type(page, "Confirm New Password", "Secret2!");
            Press(page, "Submit");

            // Success navigates to /dashboard. The reply body is FakeApi's default {}.
            page.WaitForAssertion(() => Assert.Equal("/dashboard", context.Path));
            var (request, content) = context.Api.Sent.Single();
            Assert.Equal("http://localhost/auth/change-password", request.RequestUri.ToString());
            Assert.Equal("Bearer t1", request.Headers.Authorization.ToString());
            // OldPassword and NewPassword are sent in model order. The confirmation field is not
            // sent.
            Assert.Equal("OldPassword=Secret1%21&NewPassword=Secret2%21", content);
        }

        [Fact]
        public void ChangePasswordSendsNothingWhenTheNewPasswordsDiffer()
        {
            using var context = SignedIn(true);
            var page = context.Render<ChangePassword>();

            Type(page, "Old Password", "Secret1!");
            Type(page, "New Password", "Secret2!");
            Type(page, "Confirm New Password", "Secret3!");
            Press(page, "Submit");

            // Checked at once, without waiting, because the mismatch check runs before any
            // request.
            Assert.Equal("The new password and its confirmation do not match.", page.Find(".error-message").TextContent);
            Assert.Empty(context.Api.Sent);
        }

        [Fact]
        public void ChangePasswordShowsWhyTheServerCouldNotBeReached()
        {
            using var context = SignedIn(true);
            context.Api.Failure = new HttpRequestException("Connection refused");
            var page = context.Render<ChangePassword>();

            Type(page, "Old Password", "Secret1!");
            Type(page, "New Password", "Secret2!");
            Type(page, "Confirm New Password", "Secret2!");
            Press(page, "Submit");

            // The message is waited for because the failure comes from the asynchronous send.
            page.WaitForAssertion(() => Assert.Equal("Connection refused", page.Find(".error-message").TextContent));
        }
    }
}
