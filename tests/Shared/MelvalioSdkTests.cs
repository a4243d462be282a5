/*
 * Checks how the SDK's UserService turns HTTP failures into results, using an HttpClient whose
 * handler returns a canned reply. A failed call should throw MelvalioException with the message
 * from the response body, while a missing ecom customer should come back as null.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvalio.Poco.Exceptions;
using Melvalio.SDK.Services;
using Xunit;

namespace Tests.Shared
{
    public class MelvalioSdkTests
    {
        /// <summary>
        /// Returns the same status and body for every request and ignores the request itself, so no
        /// network is used.
        /// </summary>
        class Answer : HttpMessageHandler
        {
            readonly HttpStatusCode _status;
            readonly string _body;
            public Answer(HttpStatusCode status, string body) { _status = status; _body = body; }
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
                Task.FromResult(new HttpResponseMessage(_status) { Content = new StringContent(_body) });
        }

        static UserService Users(HttpStatusCode status, string body) => new UserService(new HttpClient(new Answer(status, body)));

        [Fact]
        public async Task FailureThrowsTheServersMessage()
        {
            // A 400 reply's JSON Message becomes the exception's HumanReadableMessage.
            var e = await Assert.ThrowsAsync<MelvalioException>(() => Users(HttpStatusCode.BadRequest, "{\"Message\":\"Email taken\"}").GetMyInfoAsync());
            Assert.Equal("Email taken", e.HumanReadableMessage);
        }

        [Fact]
        public async Task MissingEcomCustomerIsNull()
        {
            // A 404 for the ecom customer gives null instead of an exception.
            Assert.Null(await Users(HttpStatusCode.NotFound, "{\"Message\":\"Not found\"}").GetEcomCustomerAsync("u1"));
        }
    }
}
