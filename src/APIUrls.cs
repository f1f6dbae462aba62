/*
 * Builds the request URLs for the covid and country data services, optionally sending them all to
 * one base address, and turns HTTP response bytes into objects with Json.NET through a
 * RestClient.Net serialization adapter. The other classes are plain shapes for the JSON those
 * services return or for data arranged for display. APIUrls keeps one static setting that every
 * URL getter reads, so it must be set before a URL is built for the change to apply.
 */
using Newtonsoft.Json;
using RestClient.Net.Abstractions;
using System;
using System.Collections.Generic;
using System.Text;

namespace BlazorWASM
{
    public static class APIUrls
    {
        /// <summary>
        /// When set, such as "http://127.0.0.1:5001", it takes the place of the scheme and host of
        /// every URL below.
        /// </summary>
        public static string ApiBaseAddress { get; set; }

        private static string WithApiBaseAddress(string url)
        {
            // A null or empty base, which is the state when none is configured, returns the url
            // exactly as written.
            if (string.IsNullOrEmpty(ApiBaseAddress))
            {
                return url;
            }
            return ApiBaseAddress.TrimEnd('/') + url.Substring(url.IndexOf('/', url.IndexOf("//") + 2));
        }

        public static string GetCountryPopulationDataUrl()
        {
            // The * and # markers sit in the path, so a base swap leaves them as written.
            return WithApiBaseAddress("https://restcountries.eu/rest/v2/alpha/*");
        }
        public static string GetUSADailyCases()
        {
            return WithApiBaseAddress("https://covidtracking.com/api/v1/us/daily.json");
        }

        public static string GetCountryDailyCases()
        {
            return WithApiBaseAddress("https://api.covid19api.com/dayone/country/*/status/#/live");
        }

        public static string GetStateDailyCases()
        {
            return WithApiBaseAddress("https://covidtracking.com/api/v1/states/*/daily.json");
        }

        public static string GetCountryList()
        {
            return WithApiBaseAddress("https://api.covid19api.com/countries");
        }
    }

    public class NewtonsoftSerializationAdapter : ISerializationAdapter
    {
        public TResponseBody Deserialize<TResponseBody>(Response response)
        {
            // The whole body is read as UTF-8 text first, whatever the target type.
            var stringResult = Encoding.UTF8.GetString(response.GetResponseData());
            // A string target gets the raw text with no JSON parsing; the cast goes through object
            // because a generic type parameter can't be cast from string directly.
            if (typeof(TResponseBody) == typeof(string))
            {
                return (TResponseBody)(object)stringResult;
            }
            else
                return JsonConvert.DeserializeObject<TResponseBody>(stringResult);
        }

        public byte[] Serialize<TRequestBody>(TRequestBody value, IHeadersCollection requestHeaders)
        {
            // Request bodies go out as UTF-8 JSON text.
            var jsonObject = JsonConvert.SerializeObject(value);
            return Encoding.UTF8.GetBytes(jsonObject);
        }
    }

    public class APICountry
    {
        public string Country;
        public string Slug;
        public string ISO2;
    }

    public class ParallelCountryInformation
    {
        public string Name { get; set; }
        public string Population { get; set; }

        public int ConfirmedCases { get; set; }
        public int RecoveredCases { get; set; }
        public int DeathCases { get; set; }

        public List<CovidTimeStep> ConfirmedTimeSteps { get; set; }
        public List<CovidTimeStep> DeathTimeSteps { get; set; }
        public List<CovidTimeStep> DeathPer100kTimeSteps { get; set; }
    }

    /// <summary>
    /// One day of one status of a country, as charted.
    /// </summary>
    public class CovidTimeStep
    {
        public int Cases { get; set; }
        public DateTime Date { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string City { get; set; }
        public string CityCode { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string Province { get; set; }
        public string Status { get; set; }
        public string NameParameter { get; set; }
    }

    /// <summary>
    /// A row of the daily cases feed. Every field is a string; callers parse Cases, Lat, Lon and
    /// Date themselves.
    /// </summary>
    public class RestCountry
    {
        public string Cases;
        public string Date;
        public string Lat;
        public string Lon;
        public string City;
        public string CityCode;
        public string Country;
        public string CountryCode;
        public string Province;
        public string Status;
    }

    public class ComboCountry
    {
        public string name;
        public string code;
    }


    /// <summary>
    /// Like RestCountry, every field is a string, so whoever reads the numeric values must parse
    /// them.
    /// </summary>
    public class StateResponse
    {
        public string date;
        public string state;
        public string positive;
        public string negative;
        public string pending;
        public string hospitalizedCurrently;
        public string hospitalizedCumulative;
        public string inIcuCurrently;
        public string inIcuCumulative;
        public string onVentilatorCurrently;
        public string onVentilatorCumulative;
        public string recovered;
        public string dataQualityGrade;
        public string lastUpdateEt;
        public string hash;
        public string dateChecked;
        public string death;
        public string hospitalized;
        public string total;
        public string totalTestResults;
        public string posNeg;
        public string fips;
        public string deathIncrease;
        public string hospitalizedIncrease;
        public string negativeIncrease;
        public string positiveIncrease;
        public string totalTestResultIncrease;
    }
}
