/*
 * Builds the root of the render tree by hand: a Router looks for routed components in the app's
 * own assembly. When the address matches one, the Router renders it through RouteView with the
 * parsed route data. Otherwise it shows a fixed markup message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace BlazorWASM
{
    /// <summary>
    /// The root component. It routes the address to the page whose Route attribute matches it.
    /// </summary>
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            // Route attributes are searched only in this assembly, since no AdditionalAssemblies
            // are given.
            builder.AddAttribute(1, "AppAssembly", typeof(App).Assembly);
            builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder =>
            {
                foundBuilder.OpenComponent<RouteView>(0);
                foundBuilder.AddAttribute(1, "RouteData", routeData);
                foundBuilder.CloseComponent();
            }));
            builder.AddAttribute(3, "NotFound", (RenderFragment)(notFoundBuilder =>
            {
                // Shown for any address that no Route attribute in the assembly matches.
                notFoundBuilder.AddMarkupContent(0, "<p>Sorry, there's nothing at this address.</p>");
            }));
            builder.CloseComponent();
        }
    }
}
