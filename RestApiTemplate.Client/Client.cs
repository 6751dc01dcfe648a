using Newtonsoft.Json;
using RestApiTemplate.Models;
using RestApiTemplate.Models.Configuration;
using RestApiTemplate.Models.DataAnnotations;
using RestApiTemplate.Models.Request.Auth;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;

namespace RestApiTemplate.Client {
    /// <summary>
    /// Sends typed requests, either as query parameters (GET) or as form-encoded content (every
    /// other method).
    /// </summary>
    public class Client : IClient {
        /// <summary>
        /// Whether or not to client validates a request locally before sending it
        /// </summary>
        public bool ValidateRequests { get; } = true;

        /// <summary>
        /// Sets BaseAddress on the given client, so a shared HttpClient that has already sent a
        /// request may refuse the change and throw.
        /// </summary>
        public Client(HttpClient httpClient, string baseUrl, bool validateRequests = true, List<KeyValuePair<string, string>> baseParams = null, PasswordConfiguration passwordConfiguration = null, LoggingCallback logger = null) {
            HttpClient = httpClient;
            HttpClient.BaseAddress = new Uri(baseUrl);
            ValidateRequests = validateRequests;
            BaseParameters = baseParams;
            Logger = logger;
            // The password configuration is set on RequirePassword, not on this instance, so the
            // most recently built client decides it for all clients.
            RequirePassword.SetPasswordConfig(passwordConfiguration);
        }

        public Client(string baseUrl, bool validateRequests = true, List<KeyValuePair<string, string>> baseParams = null, PasswordConfiguration passwordConfiguration = null, LoggingCallback logger = null) {
            HttpClient = new HttpClient();
            HttpClient.BaseAddress = new Uri(baseUrl);
            ValidateRequests = validateRequests;
            BaseParameters = baseParams;
            Logger = logger;
            RequirePassword.SetPasswordConfig(passwordConfiguration);
        }

        /// <summary>
        /// Keeps the HttpClient's own BaseAddress; with none set, request.Url has to be absolute.
        /// </summary>
        public Client(HttpClient httpClient, bool validateRequests = true, List<KeyValuePair<string, string>> baseParams = null, PasswordConfiguration passwordConfiguration = null, LoggingCallback logger = null) {
            HttpClient = httpClient ?? new HttpClient();
            ValidateRequests = validateRequests;
            BaseParameters = baseParams;
            Logger = logger;
            RequirePassword.SetPasswordConfig(passwordConfiguration);
        }

        public HttpClient HttpClient { get; private set; }

        /// <summary>
        /// This dictionay contains base parameters the client will use on every single request it sends.
        /// It is useful, for example, if an upstream service used in this API requires some kind of API key
        /// or something similar on every request.
        ///
        /// If a property/value is set both in the baseQuery and in the query,
        /// the property in the query will be used.
        /// </summary>
        public List<KeyValuePair<string, string>> BaseParameters { get; private set; }

        public LoggingCallback Logger { get; set; }
        /// <summary>
        /// May be null; Extensions.Write turns each log call into a no-op then.
        /// </summary>
        public delegate void LoggingCallback(string logLine);

        public async Task<ApiResponse<T>> SendRequest<T>(ApiRequestBase request) where T : ApiResponseBase, new() {
            var uriBuilder = new UriBuilder(HttpClient.BaseAddress == null ? new Uri(request.Url) : new Uri(HttpClient.BaseAddress, request.Url));
            var method = new HttpMethod(request.Method);

            try {
                // Runs before anything is sent, so a request that fails validation never reaches
                // the network.
                CheckObj<T>(request);
            } catch(ValidationException ex) {
                // Rethrows as a new exception carrying the message only; the original stack trace
                // is lost.
                throw new ValidationException(ex.Message);
            }

            HttpResponseMessage response;

            if(method == HttpMethod.Get) {
                // If we are using GET, pass request information as query parameters
                var queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);
                
                // Set base parameters
                if(BaseParameters != null) {
                    foreach(var kv in BaseParameters) {
                        // The indexer replaces any existing value, so a base parameter also
                        // overrides the same key in the Url's own query.
                        queryParams[kv.Key] = kv.Value;
                    }
                }

                // Convert request to key-values
                foreach (var kv in RequestToKeyValues<T>(request)) {
                    // Request fields are written last, so they win over base parameters with the
                    // same key.
                    queryParams[kv.Key] = kv.Value; // This overwrites any base parameters
                }

                uriBuilder.Query = queryParams.ToString();

                Logger.Write($"Request Sent: {HttpMethod.Get.Method} {uriBuilder.Uri}");
                response = await HttpClient.GetAsync(uriBuilder.Uri);
            } else {
                // If we are using anything else, pass it as the content
                var queryParams = new List<KeyValuePair<string, string>>();

                // Convert request to key-values
                var requestParams = RequestToKeyValues<T>(request);

                // Set base parameters
                if (BaseParameters != null) {
                    // A key found in both is sent once, with the request's value.
                    queryParams.AddRange(BaseParameters.Where(kv => !requestParams.Any(field => field.Key == kv.Key)));
                }

                queryParams.AddRange(requestParams);


                var content = new FormUrlEncodedContent(queryParams);
                var httpRequest = new HttpRequestMessage() {
                    Content = content,
                    Method = method,
                    RequestUri = uriBuilder.Uri
                };

                Logger.Write($"Request Sent: {method.Method} {uriBuilder.Uri}");
                response = await HttpClient.SendAsync(httpRequest);
            }

            Logger.Write($"Response Received: {response.StatusCode} from {uriBuilder.Uri}");

            var responseObj = new ApiResponse<T>();
            responseObj.StatusCode = response.StatusCode;

            string body = null;

            try {
                // A body that cannot be read leaves body as null, so ErrorText stays unset on a
                // failed reply.
                body = await response.Content.ReadAsStringAsync();
            } catch { }

            if (response.IsSuccessStatusCode) {
                try {
                    // An unreadable success body throws FormatException instead of returning a
                    // reply; a body of "null" gives null Values.
                    responseObj.Values = JsonConvert.DeserializeObject<T>(body);
                } catch {
                    throw new FormatException("Response body deserialization failed.");
                }
            } else {
                // If theres an http error, be as open as possible with the error information.
                if(body != null) {
                    responseObj.ErrorText = body;
                }
            }

            return responseObj;
        }

        public void SetAuthToken(string authToken) {
            // Changes the default headers of HttpClient, so every request through a shared
            // instance carries this token.
            HttpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken);
        }

        public void RemoveAuthToken() {
            HttpClient.DefaultRequestHeaders.Authorization = null;
        }

        /// <summary>
        /// Throws on the first failing attribute only, so one call reports just one error.
        /// </summary>
        void CheckObj<T>(ApiRequestBase request) where T : ApiResponseBase, new() {
            if (ValidateRequests) {
                var context = new ValidationContext(request);

                // Iterate through all fields of the object
                foreach(var p in request.GetType().GetProperties()) {
                    var annotations = p.GetCustomAttributes<ValidationAttribute>();
                    var display = p.GetCustomAttribute<DisplayAttribute>();

                    // Set again for every property, because the same context is reused across all
                    // of them.
                    context.DisplayName = p.Name;

                    if (display != null && !string.IsNullOrEmpty(display.Name)) {
                        context.DisplayName = display.Name;
                    }

                    // Iterate through all the validations that field has
                    foreach(var annotation in annotations) {
                        // GetValidationResult returns null on success; an attribute that fails
                        // with an empty message is treated as a pass.
                        var result = annotation.GetValidationResult(p.GetValue(request), context);

                        if(result != null && !string.IsNullOrEmpty(result.ErrorMessage)) {
                            // If the validation fails, stop everything and throw
                            throw new ValidationException(result.ErrorMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends every public property except Url and Method, named exactly as the property and
        /// converted with ToString(), or empty when null.
        /// </summary>
        List<KeyValuePair<string, string>> RequestToKeyValues<T>(ApiRequestBase request) {
            var kv = new List<KeyValuePair<string, string>>();

            foreach (var p in request.GetType().GetProperties()) {
                // Ignore the Url and Method fields
                if(p.Name != "Url" && p.Name != "Method") {
                        // A property whose value is null is sent as an empty value.
                        kv.Add(new KeyValuePair<string, string>(p.Name, p.GetValue(request)?.ToString() ?? string.Empty));
                }
            }

            return kv;
        }
    }
}
