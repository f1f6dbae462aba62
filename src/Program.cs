/*
 * Starts the Blazor WebAssembly app: it mounts App on the app element, registers a transient
 * HttpClient aimed at the host's base address and the DevExpress services, then copies
 * ApiBaseAddress from configuration into APIUrls before running.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace BlazorWASM
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("app");

            builder.Services.AddTransient(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
            builder.Services.AddDevExpressBlazor();
            APIUrls.ApiBaseAddress = builder.Configuration["ApiBaseAddress"];

            await builder.Build().RunAsync();
        }
    }
}
