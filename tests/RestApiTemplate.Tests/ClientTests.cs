/*
 * Tests the API Client by routing its HttpClient through FakeApi. Each test sends one request and
 * then checks what FakeApi recorded: method, URL, headers and form or query text. It also checks
 * what the Client returned and what it wrote to log. xUnit builds a new ClientTests for each test,
 * so api and log start empty every time.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RestApiTemplate.Models;
using RestApiTemplate.Models.Request.Auth;
using RestApiTemplate.Models.Response.Auth;
using Xunit;

namespace RestApiTemplate.Tests
{
    public class ClientTests
    {
        /// <summary>
        /// A request sent by GET, with one field.
        /// </summary>
        class SearchRequest : ApiRequestBase
        {
            /// <summary>
            /// The default URL already carries page=2. This lets the GET test check that the other
            /// parameters are appended after an existing query.
            /// </summary>
            public SearchRequest(string email, string url = "search?page=2")
            {
                Url = url;
                Method = "GET";
                Email = email;
            }

            public string Email { get; set; }
        }

        readonly FakeApi api = new FakeApi();
        readonly List<string> log = new List<string>();

        RestApiTemplate.Client.Client NewClient(bool validateRequests = true, params (string Key, string Value)[] baseParams) =>
            new RestApiTemplate.Client.Client(new HttpClient(api), "http://localhost/", validateRequests,
                baseParams.Select(p => new KeyValuePair<string, string>(p.Key, p.Value)).ToList(), logger: log.Add);

        [Fact]
        public async Task GetSendsBaseParametersAndFieldsAsTheQuery()
        {
            await NewClient(true, ("api_key", "k"), ("Email", "base")).SendRequest<TestResponse>(new SearchRequest("a@b.c"));

            var (request, content) = api.Sent.Single();
            Assert.Equal(HttpMethod.Get, request.Method);
            // The existing page=2 comes first, then the base parameter api_key, then the request's
            // Email. The base Email=base is absent, and @ is percent-encoded as %40.
            Assert.Equal("?page=2&api_key=k&Email=a%40b.c", request.RequestUri.Query);
            // A GET carries no body, so FakeApi records null content.
            Assert.Null(content);
        }

        [Fact]
        public async Task AnAbsoluteUrlIsSentThroughAnHttpClientWithNoBaseAddress()
        {
            await new RestApiTemplate.Client.Client(new HttpClient(api)).SendRequest<TestResponse>(new SearchRequest("a@b.c", "http://api.test/search"));

            // The Client here has no base address, so the absolute request URL is used as given.
            // The Email field is still appended as its query.
            Assert.Equal("http://api.test/search?Email=a%40b.c", api.Sent.Single().Request.RequestUri.ToString());
        }

        [Fact]
        public async Task OtherVerbsSendBaseParametersAndFieldsAsAForm()
        {
            await NewClient(true, ("api_key", "k")).SendRequest<LoginResponse>(new LoginRequest("a@b.cd", "Secret1!"));

            var (request, content) = api.Sent.Single();
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("http://localhost/auth/login", request.RequestUri.ToString());
            Assert.Equal("application/x-www-form-urlencoded", request.Content.Headers.ContentType.MediaType);
            // The form lists base parameters first and then the request's fields. ! is encoded as
            // %21.
            Assert.Equal("api_key=k&Email=a%40b.cd&Password=Secret1%21", content);
        }

        [Fact]
        public async Task AFormKeyInBothBaseParametersAndTheRequestIsSentOnceWithTheRequestsValue()
        {
            await NewClient(true, ("Email", "base@b.cd")).SendRequest<LoginResponse>(new LoginRequest("a@b.cd", "Secret1!"));

            // The base Email is dropped entirely, not sent as a second Email pair.
            Assert.Equal("Email=a%40b.cd&Password=Secret1%21", api.Sent.Single().Content);
        }

        [Fact]
        public async Task ANullPropertyIsSentEmptyWhenValidationIsOff()
        {
            await NewClient(false).SendRequest<LoginResponse>(new LoginRequest(null, "x"));

            // With validation off, the null Email is not rejected and goes out as an empty value,
            // so the form reads Email=&Password=x.
            Assert.Equal("Email=&Password=x", api.Sent.Single().Content);
        }

        [Fact]
        public async Task TheAuthTokenIsSentUntilRemoved()
        {
            var client = NewClient();

            client.SetAuthToken("t1");
            await client.SendRequest<TestResponse>(new TestRequestAuthorized());
            client.RemoveAuthToken();
            await client.SendRequest<TestResponse>(new TestRequestAuthorized());

            Assert.Equal("Bearer t1", api.Sent[0].Request.Headers.Authorization.ToString());
            // After RemoveAuthToken the second request has no Authorization header at all, not an
            // empty one.
            Assert.Null(api.Sent[1].Request.Headers.Authorization);
        }

        [Fact]
        public async Task ASuccessfulReplyIsReadIntoTypedValuesAndLogged()
        {
            api.Body = "{\"token\":\"t1\",\"email_verified\":true,\"username\":\"alice\"}";

            var response = await NewClient().SendRequest<LoginResponse>(new LoginRequest("a@b.cd", "Secret1!"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The snake_case keys token, email_verified and username land in Token, EmailVerified
            // and Username.
            Assert.Equal(("t1", true, "alice"), (response.Values.Token, response.Values.EmailVerified, response.Values.Username));
            Assert.Null(response.ErrorText);
            // Each exchange logs two lines: the method and full URL when sent, then the status
            // name and URL when answered.
            Assert.Equal(new[] { "Request Sent: POST http://localhost/auth/login", "Response Received: OK from http://localhost/auth/login" }, log);
        }

        [Fact]
        public async Task AFailedReplyGivesItsStatusAndErrorText()
        {
            api.Status = HttpStatusCode.Unauthorized;
            api.Body = "Wrong e-mail or password.";

            var response = await NewClient().SendRequest<LoginResponse>(new LoginRequest("a@b.cd", "Secret1!"));

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Equal("Wrong e-mail or password.", response.ErrorText);
            // On a non-success status the raw body becomes ErrorText and no Values are read.
            Assert.Null(response.Values);
        }

        [Fact]
        public async Task ARequestThatFailsValidationIsNotSent()
        {
            var error = await Assert.ThrowsAsync<ValidationException>(() =>
                NewClient().SendRequest<LoginResponse>(new LoginRequest("not an e-mail", "Secret1!")));

            // The message is the one from the EmailAddress annotation on the Email field. The
            // empty Sent list shows that validation happens before anything reaches the handler.
            Assert.Equal("The Email field is not a valid e-mail address.", error.Message);
            Assert.Empty(api.Sent);
        }
    }
}
