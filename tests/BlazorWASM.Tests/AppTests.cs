using BlazorWASM.Pages;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Index = BlazorWASM.Pages.Index;
using System;
using Xunit;

namespace BlazorWASM.Tests
{
    public class AppTests : BunitContext
    {
        [Fact]
        public void AppRendersThePdfPageAtRootAndTheCovidPageAtCovid()
        {
            // Joined before rendering, so the Covid page has its data when the test navigates to
            // it.
            CovidApiServer.Join(this);
            var cut = Render<App>();
            Assert.Single(cut.FindComponents<Index>());

            Services.GetRequiredService<NavigationManager>().NavigateTo("/covid");

            // Navigation re-renders asynchronously, so the check is retried for up to ten seconds
            // instead of made once.
            cut.WaitForAssertion(() => Assert.Single(cut.FindComponents<Covid>()), TimeSpan.FromSeconds(10));
            Assert.Empty(cut.FindComponents<Index>());
        }
    }
}
