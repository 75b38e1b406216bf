/*
 * Carries one HTTP request's state through RedirectHandler's async callbacks: the request and
 * response, the response stream, a 1024-byte read buffer, the text read so far and a UTF-8
 * decoder.
 */
using System.Text;
using System.Net;
using System.IO;

namespace Melnolio.Credit.Common
{
    public class RequestState
    {
        // This class stores the State of the request.
        const int BUFFER_SIZE = 1024;
        public StringBuilder requestData;
        public byte[] BufferRead;
        public HttpWebRequest request;
        public HttpWebResponse response;
        public Stream streamResponse;
        public Decoder decoder;
        public RequestState()
        {
            BufferRead = new byte[BUFFER_SIZE];
            requestData = new StringBuilder("");
            request = null;
            streamResponse = null;
            // One decoder per request, so the bytes of a character split across two reads are
            // joined.
            decoder = Encoding.UTF8.GetDecoder();
        }
    }
}
