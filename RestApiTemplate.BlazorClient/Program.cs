using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using RestApiTemplate.Client;

namespace RestApiTemplate.BlazorClient
{
    /// <summary>
    /// Start of the app: the root component, local storage, and one Client for the API at the
    /// ApiUrl setting.
    /// </summary>
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");

            builder.Services.AddBlazoredLocalStorage();
            builder.Services.AddSingleton<IClient>(new RestApiTemplate.Client.Client(builder.Configuration["ApiUrl"]));

            await builder.Build().RunAsync();
        }
    }
}
