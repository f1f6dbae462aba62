/*
 * Builds a routed page where the user picks countries and sees, for each, population, latest
 * confirmed and death totals, and three charts over a chosen date range. On initialization it
 * loads a country list from a remote feed, drops names that match a fixed set of substrings, and
 * sorts the rest for a dropdown. The dropdown's change handler stores the chosen code. The Add
 * button's handler fetches population and daily series for that code, filters them by the two date
 * inputs, derives deaths per 100k and appends the result to the shared dataset list.
 * BuildRenderTree draws that list column by column through ChartFor, and each column's Remove
 * button takes its entry out again.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using RestClient.Net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Numerics;
using System.Threading.Tasks;


namespace BlazorWASM.Pages
{
    /// <summary>
    /// The render tree is written by hand in BuildRenderTree rather than in markup. The route
    /// attribute makes the component reachable at /covid.
    /// </summary>
    [Route("/covid")]
    public class Covid : ComponentBase
    {
        [Inject]
        private HttpClient Http { get; set; }
        /// <summary>
        /// Red text shown under the controls. It is set when Add hits the limit, and cleared by a
        /// successful Add or by a removal that brings the count under the limit.
        /// </summary>
        private string _warningMessage;
        /// <summary>
        /// Holds the ISO2 code of the last non-empty dropdown choice. It stays set after adding, so
        /// pressing Add again fetches the same country again.
        /// </summary>
        private string _selectedCountry;
        /// <summary>
        /// Cap on the number of columns, assigned in OnInitializedAsync. AddDataSet refuses to add
        /// at or above it, and RemoveColumn clears the warning once the count drops below it.
        /// </summary>
        private int _maxDataSetsToCompare;
        /// <summary>
        /// Dropdown entries. BuildRenderTree enumerates this without a null check, so it must be
        /// assigned before the first render.
        /// </summary>
        private List<ComboCountry> _countries;
        /// <summary>
        /// Columns shown side by side, in the order they were added. Each entry is fully built
        /// before it is appended here.
        /// </summary>
        private List<ParallelCountryInformation> CountryDatasets;

        public Covid()
        {
        }

        /// <summary>
        /// Default start of the range. The filter in AddDataSet compares strictly, so data dated on
        /// this day itself is excluded.
        /// </summary>
        private DateTimeOffset? _fromDate = new DateTimeOffset(2020, 2, 1, 0, 0, 0, new TimeSpan(0));
        /// <summary>
        /// Captured once, when the component is constructed. The end day itself is also excluded by
        /// the strict filter.
        /// </summary>
        private DateTimeOffset? _toDate = DateTimeOffset.Now;
        /// <summary>
        /// Bound to the first date input. Changing it only affects datasets added afterwards,
        /// because existing columns are never filtered again.
        /// </summary>
        private DateTimeOffset? FromDate
        {
            get => _fromDate;
            set => _fromDate = value;
        }

        /// <summary>
        /// Bound to the second date input. AddDataSet reads its Value for every step it filters.
        /// </summary>
        private DateTimeOffset? ToDate
        {
            get => _toDate;
            set => _toDate = value;
        }

        /// <summary>
        /// Sequence numbers are fixed per source position and reused on every loop pass, so the
        /// renderer's diff matches frames by position across renders. When editing, keep each
        /// number constant and distinct per position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Compare multiple datasets in parallel</h3>\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "arrange-horizontally");

            // The select has no bound value, only an onchange handler, so the option it shows is
            // whatever the browser keeps selected.
            builder.OpenElement(3, "select");
            builder.AddAttribute(4, "class", "form-control");
            // SelectedCountryChanged ignores empty values, so an empty selection leaves the
            // previously stored code in place.
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SelectedCountryChanged));
            builder.AddAttribute(6, "style", "width: 500px");
            builder.OpenElement(7, "option");
            builder.AddAttribute(8, "value", true);
            builder.AddContent(9, "-- Select Country --");
            builder.CloseElement();
            // Each option's value is the ISO2 code. That code becomes _selectedCountry and later
            // replaces "*" in the population URL.
            foreach (var comboCountry in _countries)
            {
                builder.OpenElement(10, "option");
                builder.AddAttribute(11, "value", comboCountry.code);
                builder.AddContent(12, comboCountry.name);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(13, "button");
            // AddDataSet is async void, so the callback's automatic re-render runs when the method
            // returns at its first await, before any data has arrived.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddDataSet));
            builder.AddContent(15, "Add");
            builder.CloseElement();

            builder.OpenElement(16, "input");
            builder.AddAttribute(17, "type", "date");
            builder.AddAttribute(18, "id", "from");
            builder.AddAttribute(19, "name", "from");
            builder.AddAttribute(20, "style", "width: 200px");
            // Formats the nullable date as yyyy-MM-dd with the invariant culture, the form a date
            // input expects. The binder below parses input back with the same format.
            builder.AddAttribute(21, "value", BindConverter.FormatValue(FromDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, new Action<DateTimeOffset?>(value => FromDate = value), FromDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // Tells the renderer that the onchange handler updates value, so the bound value and
            // what the browser shows stay in step.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenElement(23, "input");
            builder.AddAttribute(24, "type", "date");
            builder.AddAttribute(25, "id", "from");
            builder.AddAttribute(26, "name", "from");
            builder.AddAttribute(27, "style", "width: 200px");
            builder.AddAttribute(28, "value", BindConverter.FormatValue(ToDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The second binder writes ToDate with the same format and culture as the first.
            builder.AddAttribute(29, "onchange", EventCallback.Factory.CreateBinder(this, new Action<DateTimeOffset?>(value => ToDate = value), ToDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "span");
            builder.AddAttribute(31, "style", "color: red; font-weight: bold");
            builder.AddContent(32, _warningMessage);
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "arrange-horizontally");
            // One column per dataset. The same sequence numbers are emitted on each pass of this
            // loop.
            foreach (var country in CountryDatasets)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "style", "width: 350px");

                builder.OpenElement(37, "span");
                builder.AddContent(38, country.Name);
                builder.AddContent(39, " ");
                builder.CloseElement();

                builder.OpenElement(40, "button");
                // The lambda captures the loop variable, which a C# foreach makes fresh per pass,
                // so each button removes its own column by Name.
                builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveColumn(country.Name)));
                builder.AddAttribute(42, "style", "width: 60px; height: 20px; color: red; font-size: x-small");
                builder.AddContent(43, "Remove");
                builder.CloseElement();
                builder.AddMarkupContent(44, "<br>\r\n");

                builder.OpenElement(45, "span");
                builder.AddMarkupContent(46, "<b>Population:</b> ");
                builder.AddContent(47, country.Population);
                builder.AddContent(48, " ");
                builder.CloseElement();
                builder.AddMarkupContent(49, "<br>\r\n");

                builder.OpenElement(50, "span");
                builder.AddMarkupContent(51, "<b>Total Cases: </b> ");
                builder.AddContent(52, country.ConfirmedCases);
                builder.CloseElement();
                builder.AddMarkupContent(53, "<br>\r\n");

                builder.OpenElement(54, "div");
                // The series component type goes in as TSeries. The status string picks the color
                // through GetColorForStatus: "confirmed" gives blue.
                builder.AddContent(55, ChartFor<DxChartLineSeries<CovidTimeStep, string, int>>(country.ConfirmedTimeSteps, "confirmed"));
                builder.CloseElement();
                builder.AddMarkupContent(56, "<br>\r\n");

                builder.OpenElement(57, "span");
                builder.AddMarkupContent(58, "<b>Total Deaths: </b> ");
                builder.AddContent(59, country.DeathCases);
                builder.CloseElement();
                builder.AddMarkupContent(60, "<br>\r\n");

                builder.OpenElement(61, "div");
                // "death" matches neither check in GetColorForStatus, so this bar series is black.
                builder.AddContent(62, ChartFor<DxChartBarSeries<CovidTimeStep, string, int>>(country.DeathTimeSteps, "death"));
                builder.CloseElement();
                builder.AddMarkupContent(63, "<br>\r\n");
                builder.AddMarkupContent(64, "<span><b>Deaths per 100k citizens: </b></span><br>\r\n");

                builder.OpenElement(65, "div");
                // "death100k" matches the second check, giving a red area series.
                builder.AddContent(66, ChartFor<DxChartAreaSeries<CovidTimeStep, string, int>>(country.DeathPer100kTimeSteps, "death100k"));
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Returns a fragment that builds a DxChart over timeSteps with one common series, whose
        /// template creates a TSeries component with a point style. Each nested fragment has its
        /// own sequence numbering starting at 0. The dataset's own list is passed, so the chart
        /// reads whatever that list holds when it renders.
        /// </summary>
        private RenderFragment ChartFor<TSeries>(List<CovidTimeStep> timeSteps, string colorStatus) where TSeries : IComponent => chartBuilder =>
        {
            chartBuilder.OpenComponent<DxChart<CovidTimeStep>>(0);
            chartBuilder.AddAttribute(1, "Data", timeSteps);
            chartBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(seriesBuilder =>
            {
                seriesBuilder.OpenComponent<DxChartCommonSeries<CovidTimeStep, string, int, string>>(0);
                // When several points share an argument, they are merged by their average,
                // truncated by the int cast: values 3 and 4 give 3.
                seriesBuilder.AddAttribute(1, "SummaryMethod", new Func<IEnumerable<int>, int>(i => (int)i.Average()));
                // A constant name puts every point into a single series.
                seriesBuilder.AddAttribute(2, "NameField", (Expression<Func<CovidTimeStep, string>>)(c => ""));
                // The argument is month/day only. Points for 2020-03-05 and 2021-03-05 both become
                // "03/05" and are merged by SummaryMethod.
                seriesBuilder.AddAttribute(3, "ArgumentField", (Expression<Func<CovidTimeStep, string>>)(i => i.Date.ToString("MM/dd")));
                seriesBuilder.AddAttribute(4, "ValueField", (Expression<Func<CovidTimeStep, int>>)(i => i.Cases));
                seriesBuilder.AddAttribute(5, "SeriesTemplate", (RenderFragment<ChartSeriesSettings<CovidTimeStep, string, int, string>>)(settings => templateBuilder =>
                {
                    templateBuilder.OpenComponent<TSeries>(0);
                    templateBuilder.AddAttribute(1, "Settings", settings);
                    // The series color comes from the status string passed into ChartFor.
                    templateBuilder.AddAttribute(2, "Color", GetColorForStatus(colorStatus));
                    templateBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(pointBuilder =>
                    {
                        pointBuilder.OpenComponent<DxChartSeriesPoint>(0);
                        pointBuilder.AddAttribute(1, "Symbol", ChartPointSymbol.TriangleUp);
                        // The point color uses the same mapping, but it is keyed on the series
                        // name from settings, not on colorStatus.
                        pointBuilder.AddAttribute(2, "Color", GetColorForStatus(settings.Name));
                        pointBuilder.AddAttribute(3, "Size", 1);
                        pointBuilder.CloseComponent();
                    }));
                    templateBuilder.CloseComponent();
                }));
                seriesBuilder.CloseComponent();
            }));
            chartBuilder.CloseComponent();
        };

        /// <summary>
        /// The three assignments before the first await matter. Blazor renders as soon as this
        /// method first yields, and BuildRenderTree enumerates both lists at that point.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            CountryDatasets = new List<ParallelCountryInformation>();
            _maxDataSetsToCompare = 4;
            _countries = new List<ComboCountry>();

            // The response body is deserialized with Newtonsoft into a list of APICountry.
            var url = APIUrls.GetCountryList();
            var jsonCountries = await new Client(
                new NewtonsoftSerializationAdapter(),
                new Uri(url))
                .GetAsync<List<APICountry>>();
            // Each check below is an ordinal, case-sensitive substring test on the name. A match
            // skips the entry, so it never reaches the dropdown; a name that matches several
            // checks is skipped at the first.
            foreach (var c in jsonCountries.Body)
            {
                if (c.Country.Contains("ALA"))
                {
                    continue;

                }
                if (c.Country.Contains("Samoa"))
                {
                    continue;

                }
                if (c.Country.Contains("Antarctica"))
                {
                    continue;

                }
                if (c.Country.Contains("Bouvet"))
                {
                    continue;

                }
                if (c.Country.Contains("Indian Ocean"))
                {
                    continue;

                }
                if (c.Country.Contains("Christmas"))
                {
                    continue;

                }
                if (c.Country.Contains("Cocos"))
                {
                    continue;

                }
                if (c.Country.Contains("Cook"))
                {
                    continue;

                }
                if (c.Country.Contains("French"))
                {
                    continue;

                }
                if (c.Country.Contains("Guadeloupe"))
                {
                    continue;

                }
                if (c.Country.Contains("Guernsey"))
                {
                    continue;

                }
                if (c.Country.Contains("Bissau"))
                {
                    continue;

                }
                if (c.Country.Contains("Mcdonald"))
                {
                    continue;

                }
                if (c.Country.Contains("Jersey"))
                {
                    continue;

                }
                if (c.Country.Contains("Kiribati"))
                {
                    continue;

                }
                // The parentheses are matched literally, because Contains does no pattern
                // matching.
                if (c.Country.Contains("(North)"))
                {
                    continue;

                }
                if (c.Country.Contains("Mayotte"))
                {
                    continue;

                }
                if (c.Country.Contains("Montserrat"))
                {
                    continue;

                }
                if (c.Country.Contains("Antilles"))
                {
                    continue;

                }
                if (c.Country.Contains("Caledonia"))
                {
                    continue;

                }
                if (c.Country.Contains("Norfolk"))
                {
                    continue;

                }
                if (c.Country.Contains("Mariana"))
                {
                    continue;

                }
                if (c.Country.Contains("Palau"))
                {
                    continue;

                }
                if (c.Country.Contains("Palestinian"))
                {
                    continue;

                }
                if (c.Country.Contains("Pitcairn"))
                {
                    continue;

                }
                // Lowercase, so only names that contain "union" in lowercase are skipped.
                if (c.Country.Contains("union"))
                {
                    continue;

                }
                if (c.Country.Contains("Saint"))
                {
                    continue;

                }
                if (c.Country.Contains("Tome"))
                {
                    continue;

                }
                if (c.Country.Contains("Sandwich"))
                {
                    continue;

                }
                if (c.Country.Contains("Mayen"))
                {
                    continue;

                }
                if (c.Country.Contains("Timor"))
                {
                    continue;

                }
                if (c.Country.Contains("Tokelau"))
                {
                    continue;

                }
                if (c.Country.Contains("Tonga"))
                {
                    continue;

                }
                if (c.Country.Contains("Caicos"))
                {
                    continue;

                }
                if (c.Country.Contains("Minor"))
                {
                    continue;

                }
                if (c.Country.Contains("Vanuatu"))
                {
                    continue;

                }
                if (c.Country.Contains("Futuna"))
                {
                    continue;

                }
                if (c.Country.Contains("Bermuda"))
                {
                    continue;
                }
                if (c.Country.Contains("Cayman"))
                {
                    continue;
                }
                if (c.Country.Contains("Central Africa"))
                {
                    continue;
                }
                if (c.Country.Contains("Congo"))
                {
                    continue;
                }
                if (c.Country.Contains("Ivoire"))
                {
                    continue;
                }
                if (c.Country.Contains("Faroe"))
                {
                    continue;
                }
                if (c.Country.Contains("Falkland"))
                {
                    continue;
                }
                if (c.Country.Contains("Gibraltar"))
                {
                    continue;
                }
                if (c.Country.Contains("Guam"))
                {
                    continue;
                }
                if (c.Country.Contains("Holy"))
                {
                    continue;
                }
                if (c.Country.Contains("Hong Kong"))
                {
                    continue;
                }
                if (c.Country.Contains("Iran"))
                {
                    continue;
                }
                if (c.Country.Contains("Isle of Man"))
                {
                    continue;
                }
                if (c.Country.Contains("Korea"))
                {
                    continue;
                }
                if (c.Country.Contains("Martinique"))
                {
                    continue;
                }
                if (c.Country.Contains("Marshall"))
                {
                    continue;
                }
                if (c.Country.Contains("PDR"))
                {
                    continue;
                }
                if (c.Country.Contains("Macedonia"))
                {
                    continue;
                }
                if (c.Country.Contains("Macao"))
                {
                    continue;
                }
                if (c.Country.Contains("Moldova"))
                {
                    continue;
                }
                if (c.Country.Contains("Micronesia"))
                {
                    continue;
                }
                if (c.Country.Contains("Nauru"))
                {
                    continue;
                }
                if (c.Country.Contains("Niue"))
                {
                    continue;
                }
                if (c.Country.Contains("Solomon"))
                {
                    continue;
                }
                if (c.Country.Contains("Syria"))
                {
                    continue;
                }
                if (c.Country.Contains("Tuvalu"))
                {
                    continue;
                }
                if (c.Country.Contains("Venezuela"))
                {
                    continue;
                }
                if (c.Country.Contains("Virgin"))
                {
                    continue;
                }
                // Surviving entries keep ISO2 as the option value and the full name as the label.
                _countries.Add(new ComboCountry()
                {
                    code = c.ISO2,
                    name = c.Country
                });
            }
            // OrderBy on strings uses the default comparer, which is culture-sensitive.
            _countries = _countries.OrderBy(c => c.name).ToList();
        }

        /// <summary>
        /// Stores the raw option value, which is an ISO2 code.
        /// </summary>
        private void SelectedCountryChanged(ChangeEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.Value.ToString()))
            {
                _selectedCountry = e.Value.ToString();
            }
        }

        /// <summary>
        /// Removes the first dataset whose Name equals the argument, using ordinal comparison. An
        /// unknown name changes nothing. The same country can be added twice, so each click removes
        /// only one of the duplicates.
        /// </summary>
        private void RemoveColumn(string country)
        {
            var dataSetIndex = CountryDatasets.FindIndex(c => c.Name.Equals(country));
            if (dataSetIndex != -1)
            {
                CountryDatasets.RemoveAt(dataSetIndex);
                // Once under the cap, the limit warning no longer applies.
                if (CountryDatasets.Count < _maxDataSetsToCompare)
                {
                    _warningMessage = "";
                }

            }

        }
        /// <summary>
        /// Checks run in order. A status containing neither substring is black: both "death" and
        /// "deathper100k" are black, because neither contains "death100k".
        /// </summary>
        public Color GetColorForStatus(string status)
        {
            if (status.Contains("confirmed"))
            {
                return Color.Blue;
            }
            else if (status.Contains("death100k"))
            {
                return Color.Red;
            }
            return Color.Black;
        }


        /// <summary>
        /// Fetches population, then either the per-state feed (for code "US") or the confirmed and
        /// death feeds. It filters the rows to the date range, builds totals and per-100k steps,
        /// and appends one column.
        /// </summary>
        private async void AddDataSet(MouseEventArgs e)
        {
            // With nothing chosen yet, the method does nothing.
            if (String.IsNullOrEmpty(_selectedCountry))
            {
                return;
            }

            // At the limit this path has no await, so the render that follows the synchronous
            // return already shows the warning.
            if (CountryDatasets.Count >= _maxDataSetsToCompare)
            {
                _warningMessage = "Only 4 data sets can be compared at the moment";
            }
            else if (CountryDatasets.Count < _maxDataSetsToCompare)
            {
                _warningMessage = "";
                var countryToAdd = new ParallelCountryInformation();
                // Population URL template, where "*" takes the ISO2 code.
                var url = APIUrls.GetCountryPopulationDataUrl();
                url = url.Replace("*", _selectedCountry);

                var popJsonResponse = await new Client(
                                   new NewtonsoftSerializationAdapter(),
                                   new Uri(url))
                                   .GetAsync<ParallelCountryInformation>();



                // The name comes from the population response, not from the dropdown label. This
                // Name is what the column heading shows and what RemoveColumn matches.
                countryToAdd.Name = popJsonResponse.Body.Name;
                countryToAdd.Population = popJsonResponse.Body.Population;

                var covidUrl = APIUrls.GetCountryDailyCases();
                var selectedCountryToAdd = countryToAdd.Name;


                // Any name containing "United Kingdom" is cut to exactly that text for the
                // daily-cases URLs.
                if (selectedCountryToAdd.Contains("United Kingdom"))
                {
                    selectedCountryToAdd = "United Kingdom";
                }

                // In the same template, "*" takes the country name and "#" takes the series kind,
                // "confirmed" or "deaths".
                var confirmedCovidUrl = covidUrl.Replace("*", selectedCountryToAdd);
                confirmedCovidUrl = confirmedCovidUrl.Replace("#", "confirmed");
                var deathCovidUrl = covidUrl.Replace("*", selectedCountryToAdd);
                deathCovidUrl = deathCovidUrl.Replace("#", "deaths");
                // The code "US" uses a separate per-state feed instead of the two country URLs.
                if (_selectedCountry.Equals("US"))
                {
                    var usaUrl = APIUrls.GetUSADailyCases();
                    var usJsonResponse = await new Client(
                                            new NewtonsoftSerializationAdapter(),
                                            new Uri(usaUrl))
                                            .GetAsync<List<StateResponse>>();

                    var timeStepCollectionConfirmed = new List<CovidTimeStep>();
                    var timeStepCollectionDeath = new List<CovidTimeStep>();

                    foreach (var c in usJsonResponse.Body)
                    {
                        // A missing positive or death count reads as 0. The date is parsed as
                        // yyyyMMdd, so "20200415" becomes 15 April 2020. Each feed row yields one
                        // confirmed step and one death step, with the state stored in Country and
                        // CountryCode.
                        var timestepConfirmed = new CovidTimeStep()
                        {
                            Cases = int.Parse(c.positive == null ? "0" : c.positive),
                            City = "",
                            CityCode = "",
                            Country = c.state,
                            CountryCode = c.state,
                            Date = DateTime.ParseExact(c.date, "yyyyMMdd",
                                 System.Globalization.CultureInfo.InvariantCulture),
                            Lat = 0,
                            Lon = 0,
                            Province = "",
                            Status = "confirmed",
                            NameParameter = _selectedCountry + "_confirmed"
                        };

                        var timestepDeath = new CovidTimeStep()
                        {
                            Cases = int.Parse(c.death == null ? "0" : c.death),
                            City = "",
                            CityCode = "",
                            Country = c.state,
                            CountryCode = c.state,
                            Date = DateTime.ParseExact(c.date, "yyyyMMdd",
                                 System.Globalization.CultureInfo.InvariantCulture),
                            Lat = 0,
                            Lon = 0,
                            Province = "",
                            Status = "death",
                            NameParameter = _selectedCountry + "_death"
                        };

                        // Both bounds are strict. With the default start, a step dated 2020-02-01
                        // is dropped and one dated 2020-02-02 is kept.
                        if (timestepConfirmed.Date > FromDate.Value.Date && timestepConfirmed.Date < ToDate.Value.Date)
                        {
                            timeStepCollectionConfirmed.Add(timestepConfirmed);
                        }
                        if (timestepDeath.Date > FromDate.Value.Date && timestepDeath.Date < ToDate.Value.Date)
                        {
                            timeStepCollectionDeath.Add(timestepDeath);
                        }

                    }

                    // Sorting makes Last() the latest date. The trailing-zero drop and the totals
                    // below depend on this.
                    timeStepCollectionConfirmed = timeStepCollectionConfirmed.OrderBy(t => t.Date).ToList();
                    timeStepCollectionDeath = timeStepCollectionDeath.OrderBy(t => t.Date).ToList();

                    // The latest day in the feed can report zero deaths. That trailing zero is
                    // dropped so the chart and total don't fall to 0 at the end. A range without
                    // death steps has nothing to drop.
                    if (timeStepCollectionDeath.Any() && timeStepCollectionDeath.Last().Cases == 0)
                    {
                        timeStepCollectionDeath.Remove(timeStepCollectionDeath.Last());
                    }

                    // Copying gives the dataset its own lists, separate from these locals. The
                    // step objects themselves are shared.
                    countryToAdd.ConfirmedTimeSteps = new List<CovidTimeStep>(timeStepCollectionConfirmed);
                    countryToAdd.DeathTimeSteps = new List<CovidTimeStep>(timeStepCollectionDeath);

                    var timeStepCollectionDeathPer100k = new List<CovidTimeStep>();

                    // Deaths per 100k is Cases × 100000 / population. BigInteger keeps the
                    // multiplication from overflowing int, and the division truncates: 1234 deaths
                    // with a population of 10,000,000 gives 123,400,000 / 10,000,000 = 12.
                    foreach (var step in countryToAdd.DeathTimeSteps)
                    {
                        var timestepdeathper100k = new CovidTimeStep()
                        {
                            Country = step.Country,
                            CountryCode = step.CountryCode,
                            Date = step.Date,
                            Status = "deathper100k",
                            NameParameter = _selectedCountry + "_death_per_100k"
                        };
                        var cases = new BigInteger(step.Cases);
                        var casesDividend = BigInteger.Multiply(cases, new BigInteger(100000));
                        var casesPer100k = BigInteger.Divide(casesDividend, new BigInteger(Convert.ToInt32(countryToAdd.Population)));
                        // The quotient goes back to int by way of its string form.
                        timestepdeathper100k.Cases = Convert.ToInt32(casesPer100k.ToString());
                        timeStepCollectionDeathPer100k.Add(timestepdeathper100k);

                    }
                    countryToAdd.DeathPer100kTimeSteps = new List<CovidTimeStep>(timeStepCollectionDeathPer100k);


                    // The latest step's cumulative count becomes the total. An empty list leaves
                    // ConfirmedCases at its default.
                    var lastEntryConfirmed = timeStepCollectionConfirmed.LastOrDefault();
                    var lastEntryDeath = timeStepCollectionDeath.LastOrDefault();

                    if (lastEntryConfirmed != null)
                    {
                        countryToAdd.ConfirmedCases = lastEntryConfirmed.Cases;
                    }

                    // If the new last step is also zero, the total falls back to the entry before
                    // it. A single remaining zero step is the total itself.
                    if (lastEntryDeath != null && lastEntryDeath.Cases == 0 && timeStepCollectionDeath.Count > 1)
                    {
                        countryToAdd.DeathCases = timeStepCollectionDeath[timeStepCollectionDeath.Count - 2].Cases;
                    }
                    else if (lastEntryDeath != null)
                    {
                        countryToAdd.DeathCases = lastEntryDeath.Cases;
                    }
                }
                else
                {
                    // The confirmed and death requests run one after another.
                    var jsonCountriesConfirmed = await new Client(
                                               new NewtonsoftSerializationAdapter(),
                                               new Uri(confirmedCovidUrl))
                                                .GetAsync<List<RestCountry>>();

                    var jsonCountriesDeath = await new Client(
                                                new NewtonsoftSerializationAdapter(),
                                                new Uri(deathCovidUrl))
                                                .GetAsync<List<RestCountry>>();



                    var timeStepCollectionConfirmed = new List<CovidTimeStep>();
                    var timeStepCollectionDeath = new List<CovidTimeStep>();

                    var combinedCollectionConfirmed = new List<CovidTimeStep>();
                    var combinedCollectionDeath = new List<CovidTimeStep>();

                    bool timeStepsCombined = false;


                    // Each row becomes one step. NameParameter joins the country and the status.
                    foreach (var c in jsonCountriesConfirmed.Body)
                    {
                        var timestep = new CovidTimeStep()
                        {
                            Cases = int.Parse(c.Cases),
                            City = c.City,
                            CityCode = c.CityCode,
                            Country = c.Country,
                            CountryCode = c.CountryCode,
                            Date = Convert.ToDateTime(c.Date),
                            Lat = double.Parse(c.Lat),
                            Lon = double.Parse(c.Lon),
                            Province = c.Province,
                            Status = c.Status,
                            NameParameter = c.Country + "_" + c.Status


                        };
                        // Same strict date filter as in the US branch.
                        if (timestep.Date > FromDate.Value.Date && timestep.Date < ToDate.Value.Date)
                        {
                            timeStepCollectionConfirmed.Add(timestep);
                        }
                    }

                    foreach (var c in jsonCountriesDeath.Body)
                    {
                        var timestep = new CovidTimeStep()
                        {
                            Cases = int.Parse(c.Cases),
                            City = c.City,
                            CityCode = c.CityCode,
                            Country = c.Country,
                            CountryCode = c.CountryCode,
                            Date = Convert.ToDateTime(c.Date),
                            Lat = double.Parse(c.Lat),
                            Lon = double.Parse(c.Lon),
                            Province = c.Province,
                            Status = c.Status,
                            NameParameter = c.Country + "_" + c.Status

                        };
                        if (timestep.Date > FromDate.Value.Date && timestep.Date < ToDate.Value.Date)
                        {
                            timeStepCollectionDeath.Add(timestep);
                        }
                    }



                    timeStepCollectionConfirmed = timeStepCollectionConfirmed.OrderBy(t => t.Date).ToList();
                    timeStepCollectionDeath = timeStepCollectionDeath.OrderBy(t => t.Date).ToList();

                    // Same trailing-zero drop as in the US branch, but it runs before provinces
                    // are summed, so it looks only at the last row of the per-province list.
                    if (timeStepCollectionDeath.Any() && timeStepCollectionDeath.Last().Cases == 0)
                    {
                        timeStepCollectionDeath.Remove(timeStepCollectionDeath.Last());
                    }



                    // If any confirmed row has a province, both the confirmed and the death rows
                    // are summed per day. The decision rests on the confirmed rows alone.
                    if (timeStepCollectionConfirmed.Any(t => !String.IsNullOrEmpty(t.Province)))
                    {
                        timeStepsCombined = true;
                        foreach (var timeStep in timeStepCollectionConfirmed)
                        {
                            // Per-day merge: the first step for a day is kept, and each later
                            // step's Cases is added into it. For example, two provinces with 10
                            // and 15 on one day give a single step of 25. The kept object is
                            // changed in place, and it is the same object held in
                            // timeStepCollectionConfirmed.
                            if (!combinedCollectionConfirmed.Any(t => t.Date.Date.Equals(timeStep.Date.Date)))
                            {
                                combinedCollectionConfirmed.Add(timeStep);
                            }
                            else
                            {
                                var timeStepToAdd = combinedCollectionConfirmed.First(t => t.Date == timeStep.Date);
                                timeStepToAdd.Cases += timeStep.Cases;
                            }
                        }
                        // The death rows are merged per day the same way.
                        foreach (var timeStep in timeStepCollectionDeath)
                        {
                            if (!combinedCollectionDeath.Any(t => t.Date.Date.Equals(timeStep.Date.Date)))
                            {
                                combinedCollectionDeath.Add(timeStep);
                            }
                            else
                            {
                                var timeStepToAdd = combinedCollectionDeath.First(t => t.Date == timeStep.Date);
                                timeStepToAdd.Cases += timeStep.Cases;
                            }
                        }

                        // Sorting again makes the last entry the latest day for the totals below.
                        combinedCollectionConfirmed = combinedCollectionConfirmed.OrderBy(t => t.Date).ToList();
                        combinedCollectionDeath = combinedCollectionDeath.OrderBy(t => t.Date).ToList();

                        countryToAdd.ConfirmedTimeSteps = new List<CovidTimeStep>(combinedCollectionConfirmed);
                        countryToAdd.DeathTimeSteps = new List<CovidTimeStep>(combinedCollectionDeath);

                        var timeStepCollectionDeathPer100k = new List<CovidTimeStep>();

                        // Per-100k values are derived from the summed daily deaths, using the same
                        // truncating formula as the US branch.
                        foreach (var step in countryToAdd.DeathTimeSteps)
                        {
                            var timestepdeathper100k = new CovidTimeStep()
                            {
                                Country = step.Country,
                                CountryCode = step.CountryCode,
                                Date = step.Date,
                                Status = "deathper100k",
                                NameParameter = _selectedCountry + "_death_per_100k"
                            };
                            var cases = new BigInteger(step.Cases);
                            var casesDividend = BigInteger.Multiply(cases, new BigInteger(100000));
                            var casesPer100k = BigInteger.Divide(casesDividend, new BigInteger(Convert.ToInt32(countryToAdd.Population)));
                            timestepdeathper100k.Cases = Convert.ToInt32(casesPer100k.ToString());
                            timeStepCollectionDeathPer100k.Add(timestepdeathper100k);

                        }
                        countryToAdd.DeathPer100kTimeSteps = new List<CovidTimeStep>(timeStepCollectionDeathPer100k);


                        // Totals come from the last summed day, not from any single province's
                        // row.
                        var lastEntryConfirmed = combinedCollectionConfirmed.LastOrDefault();
                        var lastEntryDeath = combinedCollectionDeath.LastOrDefault();
                        if (lastEntryConfirmed != null)
                        {
                            countryToAdd.ConfirmedCases = lastEntryConfirmed.Cases;
                        }

                        // The zero fallback also applies to the summed death series.
                        if (lastEntryDeath != null && lastEntryDeath.Cases == 0 && combinedCollectionDeath.Count > 1)
                        {
                            countryToAdd.DeathCases = combinedCollectionDeath[combinedCollectionDeath.Count-2].Cases;
                        }
                        else if (lastEntryDeath != null)
                        {
                            countryToAdd.DeathCases = lastEntryDeath.Cases;
                        }

                    }
                    else
                    {
                        // Without provinces, the filtered rows are used as they are, one step per
                        // row.
                        timeStepCollectionConfirmed = timeStepCollectionConfirmed.OrderBy(t => t.Date).ToList();
                        timeStepCollectionDeath = timeStepCollectionDeath.OrderBy(t => t.Date).ToList();

                        countryToAdd.ConfirmedTimeSteps = new List<CovidTimeStep>(timeStepCollectionConfirmed);
                        countryToAdd.DeathTimeSteps = new List<CovidTimeStep>(timeStepCollectionDeath);

                        var timeStepCollectionDeathPer100k = new List<CovidTimeStep>();

                        foreach (var step in countryToAdd.DeathTimeSteps)
                        {
                            var timestepdeathper100k = new CovidTimeStep()
                            {
                                Country = step.Country,
                                CountryCode = step.CountryCode,
                                Date = step.Date,
                                Status = "deathper100k",
                                NameParameter = _selectedCountry + "_death_per_100k"
                            };
                            var cases = new BigInteger(step.Cases);
                            var casesDividend = BigInteger.Multiply(cases, new BigInteger(100000));
                            var casesPer100k = BigInteger.Divide(casesDividend, new BigInteger(Convert.ToInt32(countryToAdd.Population)));
                            timestepdeathper100k.Cases = Convert.ToInt32(casesPer100k.ToString());
                            timeStepCollectionDeathPer100k.Add(timestepdeathper100k);

                        }
                        countryToAdd.DeathPer100kTimeSteps = new List<CovidTimeStep>(timeStepCollectionDeathPer100k);

                        // Totals are read from the same sorted, filtered lists that the charts
                        // use.
                        var lastEntryConfirmed = timeStepCollectionConfirmed.LastOrDefault();
                        var lastEntryDeath = timeStepCollectionDeath.LastOrDefault();

                        if (lastEntryConfirmed != null)
                        {
                            countryToAdd.ConfirmedCases = lastEntryConfirmed.Cases;
                        }

                        if (lastEntryDeath != null && lastEntryDeath.Cases == 0 && timeStepCollectionDeath.Count > 1)
                        {
                            countryToAdd.DeathCases = timeStepCollectionDeath[timeStepCollectionDeath.Count - 2].Cases;
                        }
                        else if (lastEntryDeath != null)
                        {
                            countryToAdd.DeathCases = lastEntryDeath.Cases;
                        }


                    }



                }
                // The column is appended only after every fetch has finished. StateHasChanged is
                // needed because the event callback's automatic render already ran at the first
                // await; without it the new column would not show until some later render.
                CountryDatasets.Add(countryToAdd);
                StateHasChanged();



            }


        }

    }
}
