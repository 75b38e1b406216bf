/*
 * Sends one asynchronous HTTP request to a fixed URL with automatic redirects turned off. The
 * callback then receives the redirect response itself and reads its Location header. RequestState
 * carries the request from BeginGetResponse to the callback, which ends the call and closes the
 * response.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Windows;
using System.Threading;

namespace Melnolio.Credit._Test {
    public class ReirectHandler2 {
        public static ManualResetEvent allDone =
            new ManualResetEvent(false);

        private const string test_url = "http://www.sample-ads.example/appscore4/jpSms.bin";
        private const int BUFFER_SIZE = 1024;
        private HttpWebRequest webRequest;

        public void Test() {
            webRequest = WebRequest.Create(test_url) as HttpWebRequest;
            // With redirects off, a redirect response is returned to the callback instead of being
            // followed, so its Location header can be read.
            webRequest.AllowAutoRedirect = false;

            RequestState rs = new RequestState();
            rs.request = webRequest;
            IAsyncResult responseResult =
                webRequest.BeginGetResponse(new AsyncCallback(RespCallback), rs);
        }

        private void RespCallback(IAsyncResult asynchronousResult) {
            try {
                RequestState requestState = (RequestState)(asynchronousResult.AsyncState);
                HttpWebRequest request = requestState.request;
                // EndGetResponse must be called on the same request that began the call, which is
                // why the request travels in the state object. A WebException is swallowed, so a
                // failed request ends silently.
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                string location = response.Headers["Location"];
                requestState.response = response;
                // The response is closed right after being stored, so later users of
                // requestState.response cannot read its body.
                response.Close();
            } catch (WebException) {
            }
        }
    }

    /// <summary>
    /// Shared state for the asynchronous request: the request, its response, a 1024-byte read
    /// buffer and an empty text builder.
    /// </summary>
    public class RequestState {
        // This class stores the State of the request.
        const int BUFFER_SIZE = 1024;
        public StringBuilder requestData;
        public byte[] BufferRead;
        public HttpWebRequest request;
        public HttpWebResponse response;
        public Stream streamResponse;
        public RequestState() {
            BufferRead = new byte[BUFFER_SIZE];
            requestData = new StringBuilder("");
            request = null;
            streamResponse = null;
        }
    }
}
