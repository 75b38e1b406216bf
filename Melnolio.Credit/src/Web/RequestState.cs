/*
 * Holds one request's state across async callbacks: a WebRequest and WebResponse, the response
 * stream, a 1024-byte read buffer and a StringBuilder for the text read so far. Unlike the
 * RequestState in Melnolio.Credit.Common, it has no decoder.
 */
using System.Net;
using System.Text;
using System.IO;


namespace Melnolio.Credit.Web
{
    public class RequestState
    {
        // This class stores the State of the request.
        const int BUFFER_SIZE = 1024;
        public StringBuilder requestData;
        public byte[] BufferRead;
        public WebRequest request;
        public WebResponse response;
        public Stream streamResponse;
        public RequestState()
        {
            BufferRead = new byte[BUFFER_SIZE];
            requestData = new StringBuilder("");
            request = null;
            streamResponse = null;
        }
    }
}
