/*
 * A bUnit context that registers the same services as the app's Program, with fakes underneath.
 * Api is exposed so a test can set the reply or failure before rendering. Get and Set read and
 * write the same storage the page uses. Type and Press drive a rendered page by input label and
 * button text, and SignedIn seeds a session.
 */
using System;
using System.Linq;
using System.Net.Http;
using AngleSharp.Dom;
using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using RestApiTemplate.Client;

namespace RestApiTemplate.Tests
{
    /// <summary>
    /// Renders pages with the services the app's Program registers: Blazored.LocalStorage over
    /// BrowserStorage and a Client over FakeApi.
    /// </summary>
    public class PageContext : BunitContext
    {
        public FakeApi Api { get; } = new FakeApi();

        public PageContext()
        {
            // The IJSRuntime added here is what Blazored.LocalStorage calls, so page storage lives
            // in BrowserStorage's dictionary.
            Services.AddSingleton<IJSRuntime>(new BrowserStorage());
            Services.AddBlazoredLocalStorage();
            Services.AddSingleton<IClient>(new RestApiTemplate.Client.Client(new HttpClient(Api), "http://localhost/"));
        }

        /// <summary>
        /// A context whose storage holds the session of a signed-in user.
        /// </summary>
        public static PageContext SignedIn(bool verified)
        {
            var context = new PageContext();
            context.Set("token", "t1");
            context.Set("email", "alice@example.com");
            // Stored through Set, so the bool is kept as the JSON text true or false.
            context.Set("email_verified", verified);
            return context;
        }

        public ILocalStorageService Storage => Services.GetRequiredService<ILocalStorageService>();

        /// <summary>
        /// Gives just the path of the current URI. After a page navigates to welcome, this reads
        /// /welcome.
        /// </summary>
        public string Path => new Uri(Services.GetRequiredService<NavigationManager>().Uri).AbsolutePath;

        /// <summary>
        /// Blocks on the storage call and returns the raw stored text. A string set with Set reads
        /// back with its JSON quotes.
        /// </summary>
        public string Get(string key) => Storage.GetItemAsStringAsync(key).AsTask().Result;

        public void Set<T>(string key, T value) => Storage.SetItemAsync(key, value).AsTask().Wait();

        /// <summary>
        /// Finds the input whose aria-label equals the label and fires an input event with the
        /// text. For example, Type(page, "6 digit key", "042917") fills the key field.
        /// </summary>
        public static void Type<T>(IRenderedComponent<T> page, string label, string text) where T : IComponent =>
            page.Find($"input[aria-label='{label}']").Input(text);

        /// <summary>
        /// Single throws unless exactly one button has exactly this text, so a missing or
        /// duplicated button fails the test.
        /// </summary>
        public static void Press<T>(IRenderedComponent<T> page, string text) where T : IComponent =>
            page.FindAll("button").Single(button => button.TextContent == text).Click();
    }
}
