/*
 * Describes the request client: optional local validation, a shared HttpClient, base parameters
 * added to every request, an optional logger and bearer-token handling.
 */
using RestApiTemplate.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace RestApiTemplate.Client {
    public interface IClient {

        bool ValidateRequests { get; }
        HttpClient HttpClient { get; }
        List<KeyValuePair<string, string>> BaseParameters { get; }
        /// <summary>
        /// May be null, in which case Write skips logging.
        /// </summary>
        Client.LoggingCallback Logger { get; set; }


        /// <summary>
        /// Sends a request and returns its response.
        /// </summary>
        Task<ApiResponse<T>> SendRequest<T>(ApiRequestBase request) where T : ApiResponseBase, new();

        void SetAuthToken(string authToken);

        void RemoveAuthToken();
    }
}
