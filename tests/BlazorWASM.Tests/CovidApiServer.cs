using Bunit;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Net.Http;

namespace BlazorWASM.Tests
{
    /// <summary>
    /// Starts the stand-in COVID API once, on a free loopback port, and joins the app to it as
    /// Program.Main does: the setting in APIUrls, the HttpClient and the chart services.
    /// </summary>
    public static class CovidApiServer
    {
        private static readonly Lazy<string> Address = new Lazy<string>(() =>
        {
            var app = CovidApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            return app.Urls.First();
        });

        public static void Join(BunitContext context)
        {
            APIUrls.ApiBaseAddress = Address.Value;
            context.Services.AddTransient(sp => new HttpClient());
            context.Services.AddDevExpressBlazor();
        }
    }
}
