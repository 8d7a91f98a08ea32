/*
 * Sends HTTP POST requests through one shared static HttpClient and blocks until the body is read,
 * returning the status and the text in an ApiResponse. A base uri set once per instance is
 * combined with each relative uri.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MideFen.Library
{
    public class ApiHttpProcessor
    {
        public const string contentTypeJson = "application/json";

        /// <summary>
        /// Shared by all instances, so connections are reused rather than opened for each request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        private readonly string _baseUri;

        // baseUri prefixes relative request uris; pass an empty string to use absolute uris.
        public ApiHttpProcessor(string baseUri)
        {
            _baseUri = baseUri;
        }

        // Posts synchronously. Any HTTP status is returned in the response; only transport
        // failures throw.
        public ApiResponse ExecutePOST(string uri, HttpContent content, string contentType)
        {
            if (content != null && !string.IsNullOrEmpty(contentType))
            {
                // Keeps any charset the content already carries, such as UTF-8 on StringContent,
                // while replacing the media type with contentType.
                var charSet = content.Headers.ContentType != null ? content.Headers.ContentType.CharSet : null;
                content.Headers.ContentType = new MediaTypeHeaderValue(contentType) { CharSet = charSet };
            }

            // Standard URI resolution applies: a base ending in a slash keeps its last segment,
            // while without the slash the relative uri replaces that segment.
            var requestUri = string.IsNullOrEmpty(_baseUri) ? new Uri(uri) : new Uri(new Uri(_baseUri), uri);
            // ConfigureAwait(false) lets the blocking wait finish without the caller's
            // synchronization context, which avoids a deadlock under ASP.NET.
            using (var response = Client.PostAsync(requestUri, content).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                // When the response has no content the body stays null, and it becomes an empty
                // string below.
                var body = response.Content != null
                    ? response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult()
                    : null;
                return new ApiResponse
                {
                    StatusCode = response.StatusCode,
                    ResponseContent = body ?? string.Empty
                };
            }
        }
    }
}
