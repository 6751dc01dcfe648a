using Newtonsoft.Json;
using RestApiTemplate.Models;
using System.Net;

namespace RestApiTemplate.Client {
    /// <summary>
    /// Holds one reply: StatusCode is always set, and Values or ErrorText is filled depending on
    /// whether the status was a success.
    /// </summary>
    public class ApiResponse<T> where T : ApiResponseBase {
        /// <summary>
        /// Internal so that only the client in this assembly builds replies.
        /// </summary>
        internal ApiResponse() {
        }

        /// <summary>
        /// If a response has been recieved at all, this will be the HTTP Status Code
        /// </summary>
        public HttpStatusCode StatusCode { get; internal set; }

        /// <summary>
        /// If the request returns values, this will be deserialized to the return type
        /// </summary>
        public T Values { get; internal set; }

        /// <summary>
        /// If a response fails and returns a body, this body will be set in this property
        /// </summary>
        public string ErrorText { get; internal set; }
    }
}
