// Stand-in for the public COVID-19 services that the Covid page calls (the country list and daily
// cases feed, the population service and the US daily feed), which cannot be reached from here.
// It answers their paths from its own small, made-up data file, data.json.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CovidApi
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the API; the address comes from the arguments, such as --urls http://127.0.0.1:5001.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddCors();
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            // The app is served from another port, so every origin may call.
            app.UseCors(policy => policy.AllowAnyOrigin());

            using var dataStream = typeof(Program).Assembly.GetManifestResourceStream("data.json");
            var data = JsonSerializer.Deserialize<CovidData>(dataStream);

            app.MapGet("/countries", () => data.Countries.Select(c => new { c.Country, c.Slug, c.ISO2 }));

            app.MapGet("/rest/v2/alpha/{code}", (string code) =>
            {
                var country = data.Countries.FirstOrDefault(c => c.ISO2.Equals(code, StringComparison.OrdinalIgnoreCase));
                return country == null ? Results.NotFound() : Results.Ok(new { name = country.Name, population = country.Population });
            });

            app.MapGet("/dayone/country/{country}/status/{status}/live", (string country, string status) =>
            {
                var entry = data.Countries.FirstOrDefault(c =>
                    c.Country.Equals(country, StringComparison.OrdinalIgnoreCase) || c.Slug.Equals(country, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    return Results.NotFound();
                }
                return Results.Ok(data.Cases
                    .Where(r => r.Country == entry.Country && r.Status.Equals(status, StringComparison.OrdinalIgnoreCase))
                    .Select(r => new
                    {
                        r.Country,
                        CountryCode = entry.ISO2,
                        Province = r.Province ?? "",
                        City = "",
                        CityCode = "",
                        entry.Lat,
                        entry.Lon,
                        r.Cases,
                        r.Status,
                        r.Date
                    }));
            });

            app.MapGet("/api/v1/us/daily.json", () => data.UsDaily);

            return app;
        }
    }

    /// <summary>
    /// The contents of data.json.
    /// </summary>
    public class CovidData
    {
        public List<CountryEntry> Countries { get; set; }
        public List<CaseRow> Cases { get; set; }
        public JsonArray UsDaily { get; set; }
    }

    /// <summary>
    /// A country as the country list names it, and as the population service names and counts it.
    /// </summary>
    public class CountryEntry
    {
        public string Country { get; set; }
        public string Slug { get; set; }
        public string ISO2 { get; set; }
        public string Name { get; set; }
        public long Population { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }

    /// <summary>
    /// One day's cumulative count of one status, for a country or one of its provinces.
    /// </summary>
    public class CaseRow
    {
        public string Country { get; set; }
        public string Province { get; set; }
        public string Status { get; set; }
        public DateTime Date { get; set; }
        public int Cases { get; set; }
    }
}
