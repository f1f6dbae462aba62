using AngleSharp.Dom;
using BlazorWASM.Pages;
using Bunit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BlazorWASM.Tests
{
    /// <summary>
    /// The Covid page against the stand-in API's data (stubs/CovidApi/data.json).
    /// </summary>
    public class CovidTests : BunitContext
    {
        /// <summary>
        /// Bounds every wait on the page's asynchronous loads from the local API, so a slow load
        /// fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private readonly IRenderedComponent<Covid> cut;

        public CovidTests()
        {
            CovidApiServer.Join(this);
            cut = Render<Covid>();
            // More than one option means at least one country has arrived, since the first option
            // is the placeholder that the name test skips.
            cut.WaitForState(() => cut.FindAll("option").Count > 1, Timeout);
        }

        private IReadOnlyList<IElement> Columns()
        {
            // The second div.arrange-horizontally holds one child per added country; index 1
            // throws if fewer than two such divs are rendered.
            return cut.FindAll("div.arrange-horizontally")[1].Children.ToList();
        }

        private async Task<IElement> Add(string countryCode)
        {
            // Read before adding, so the wait below can tell that exactly one new column appeared.
            var count = Columns().Count;
            await cut.Find("select").ChangeAsync(countryCode);
            await cut.Find("button").ClickAsync();
            cut.WaitForState(() => Columns().Count == count + 1, Timeout);
            return Columns().Last();
        }

        /// <summary>
        /// A column's text with its runs of white space folded to one space.
        /// </summary>
        private static string Text(IElement column)
        {
            return Regex.Replace(column.TextContent, @"\s+", " ");
        }

        /// <summary>
        /// The "argument: value" points of a column's chart: 0 confirmed, 1 deaths, 2 deaths per 100k.
        /// </summary>
        private static string[] Chart(IElement column, int chart)
        {
            // SVGs are taken in page order, so a chart inserted before these three would shift the
            // indexes listed above; each point's title holds its text.
            return column.QuerySelectorAll("svg")[chart].QuerySelectorAll("title").Select(t => t.TextContent).ToArray();
        }

        [Fact]
        public void CountryListLeavesOutSkippedNamesAndSortsByName()
        {
            // Skip(1) drops the placeholder; the expected list both leaves out names found in the
            // data and is alphabetical.
            var names = cut.FindAll("option").Skip(1).Select(o => o.TextContent);

            Assert.Equal(new[] { "Australia", "Iceland", "United Kingdom", "United States of America" }, names);
        }

        [Fact]
        public async Task AddCountryWithoutProvincesShowsTotalsAndCharts()
        {
            var column = await Add("IS");

            Assert.StartsWith("Iceland", Text(column));
            Assert.Contains("Population: 40000", Text(column));
            Assert.Contains("Total Cases: 41", Text(column));
            Assert.Contains("Total Deaths: 6", Text(column));
            // 03/01 is the average of 2020 and 2021, truncated: (10 + 41) / 2.
            Assert.Equal(new[] { "03/01: 25", "03/02: 18" }, Chart(column, 0));
            // The trailing zero of 2021-03-02 is dropped, so 03/02 stays 3.
            Assert.Equal(new[] { "03/01: 3", "03/02: 3" }, Chart(column, 1));
            // Deaths x 100000 / 40000 truncated: 2, 7 and 15; 03/01 averages 2 and 15.
            Assert.Equal(new[] { "03/01: 8", "03/02: 7" }, Chart(column, 2));
        }

        [Fact]
        public async Task AddSumsProvincesPerDayAndCutsTheUnitedKingdomName()
        {
            var australia = await Add("AU");
            Assert.Contains("Total Cases: 11", Text(australia));
            Assert.Contains("Total Deaths: 3", Text(australia));
            Assert.Equal(new[] { "03/01: 8", "03/02: 11" }, Chart(australia, 0));
            Assert.Equal(new[] { "03/01: 1", "03/02: 3" }, Chart(australia, 1));

            var unitedKingdom = await Add("GB");
            // The column heading uses the population service's long name, unlike the shorter list
            // entry checked in the first test.
            Assert.StartsWith("United Kingdom of Great Britain and Northern Ireland", Text(unitedKingdom));
            Assert.Contains("Population: 67000000", Text(unitedKingdom));
            Assert.Contains("Total Cases: 40", Text(unitedKingdom));
            Assert.Contains("Total Deaths: 2", Text(unitedKingdom));
        }

        [Fact]
        public async Task AddUnitedStatesBuildsTheColumnFromTheUsDailyFeed()
        {
            var column = await Add("US");

            Assert.Contains("Population: 331000000", Text(column));
            Assert.Contains("Total Cases: 300", Text(column));
            Assert.Contains("Total Deaths: 9000", Text(column));
            // Here the cases chart has three points while both death charts have two, so their day
            // sets differ.
            Assert.Equal(new[] { "03/01: 100", "03/02: 200", "03/03: 300" }, Chart(column, 0));
            Assert.Equal(new[] { "03/01: 5000", "03/02: 9000" }, Chart(column, 1));
            Assert.Equal(new[] { "03/01: 1", "03/02: 2" }, Chart(column, 2));
        }

        [Fact]
        public async Task FromAndToDatesNarrowTheDaysWithBothBoundsLeftOut()
        {
            // The first date input is From and the second To; both are set before Add so the new
            // column is fetched with this range.
            await cut.FindAll("input[type=date]")[0].ChangeAsync("2020-03-01");
            await cut.FindAll("input[type=date]")[1].ChangeAsync("2021-03-01");

            var column = await Add("IS");

            Assert.Contains("Total Cases: 18", Text(column));
            Assert.Contains("Total Deaths: 3", Text(column));
            Assert.Equal(new[] { "03/02: 18" }, Chart(column, 0));
        }

        /// <summary>
        /// Ranges that hold no death step, a single zero step, or two zero steps (the US's first days).
        /// </summary>
        [Theory]
        [InlineData("2020-03-01", "2020-03-02", "US", "Total Cases: 0")]
        [InlineData("2020-03-01", "2020-03-02", "IS", "Total Cases: 0")]
        [InlineData("2021-03-01", "2021-03-03", "IS", "Total Cases: 0")]
        [InlineData("2020-01-21", "2020-01-24", "US", "Total Cases: 1")]
        public async Task AddWithARangeWithoutDeathsShowsZeroDeaths(string from, string to, string countryCode, string cases)
        {
            // Each row gives a range and country with no death change inside it; the column must
            // still show zero deaths.
            await cut.FindAll("input[type=date]")[0].ChangeAsync(from);
            await cut.FindAll("input[type=date]")[1].ChangeAsync(to);

            var column = await Add(countryCode);

            Assert.Contains(cases, Text(column));
            Assert.Contains("Total Deaths: 0", Text(column));
        }

        [Fact]
        public async Task FifthAddWarnsAndRemoveClearsTheWarning()
        {
            for (var i = 0; i < 4; i++)
            {
                await Add("IS");
            }

            // The fifth add clicks directly because no new column will appear for Add to wait on.
            await cut.Find("button").ClickAsync();

            cut.WaitForAssertion(() => Assert.Equal("Only 4 data sets can be compared at the moment", cut.Find("span").TextContent), Timeout);
            Assert.Equal(4, Columns().Count);

            // Removing the first column should both drop it and clear the warning span.
            await Columns()[0].QuerySelector("button").ClickAsync();

            cut.WaitForAssertion(() => Assert.Equal("", cut.Find("span").TextContent), Timeout);
            Assert.Equal(3, Columns().Count);
        }

        [Fact]
        public async Task AddWithNoCountryOrWithThePlaceholderDoesNothing()
        {
            // The first click comes before any country is chosen, the second after choosing the
            // empty placeholder value; neither adds a column or sets the warning.
            await cut.Find("button").ClickAsync();
            await cut.Find("select").ChangeAsync("");
            await cut.Find("button").ClickAsync();

            Assert.Empty(Columns());
            Assert.Equal("", cut.Find("span").TextContent);
        }
    }
}
