// Stand-in for the RestClient.Net library, which the package registry does not serve. It holds
// only the members that the app calls: a GET over HttpClient whose body the adapter deserializes.
using RestClient.Net.Abstractions;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace RestClient.Net.Abstractions
{
    /// <summary>
    /// Turns request bodies into bytes and response bytes into objects.
    /// </summary>
    public interface ISerializationAdapter
    {
        TResponseBody Deserialize<TResponseBody>(Response response);

        byte[] Serialize<TRequestBody>(TRequestBody value, IHeadersCollection requestHeaders);
    }

    /// <summary>
    /// The headers of a request.
    /// </summary>
    public interface IHeadersCollection
    {
    }

    /// <summary>
    /// A response as received, before its body is deserialized.
    /// </summary>
    public class Response
    {
        private readonly byte[] _responseData;

        public Response(byte[] responseData)
        {
            _responseData = responseData;
        }

        public byte[] GetResponseData()
        {
            return _responseData;
        }
    }

    /// <summary>
    /// A response with its deserialized body.
    /// </summary>
    public class Response<TResponseBody> : Response
    {
        public Response(byte[] responseData) : base(responseData)
        {
        }

        public TResponseBody Body { get; internal set; }
    }
}

namespace RestClient.Net
{
    /// <summary>
    /// Sends requests to one address and deserializes the answers with its adapter.
    /// </summary>
    public class Client
    {
        private static readonly HttpClient HttpClient = new HttpClient();
        private readonly ISerializationAdapter _serializationAdapter;
        private readonly Uri _baseUri;

        public Client(ISerializationAdapter serializationAdapter, Uri baseUri)
        {
            _serializationAdapter = serializationAdapter;
            _baseUri = baseUri;
        }

        /// <summary>
        /// Sends a GET to the address and throws HttpRequestException on a status that is not a
        /// success.
        /// </summary>
        public async Task<Response<TResponseBody>> GetAsync<TResponseBody>()
        {
            using var httpResponse = await HttpClient.GetAsync(_baseUri);
            httpResponse.EnsureSuccessStatusCode();
            var response = new Response<TResponseBody>(await httpResponse.Content.ReadAsByteArrayAsync());
            response.Body = _serializationAdapter.Deserialize<TResponseBody>(response);
            return response;
        }
    }
}
