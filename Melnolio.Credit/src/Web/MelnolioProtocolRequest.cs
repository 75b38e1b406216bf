/*
 * WebRequest for the library's own URI schemes: http-scheme requests defer to the base WebRequest,
 * and all others complete at once without network traffic.
 */
using System;
using System.Net;

namespace Melnolio.Credit.Web
{
    public class MelnolioProtocolRequest : WebRequest
    {
        private Uri _requestUri;

        public MelnolioProtocolRequest(Uri uri) : base()
        {
            this._requestUri = uri;
        }


        public override Uri RequestUri
        {
            get
            {
                return _requestUri;
            }
        }

        /// <summary>
        /// For a non-http scheme the callback runs on the calling thread before BeginGetResponse
        /// returns. It receives a result that already reports completion and carries the caller's
        /// state.
        /// </summary>
        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            if (_requestUri.Scheme.Equals(MelnolioProtocol.SCHEME_HTTP))
            {
                return base.BeginGetResponse(callback, state);
            }
            else
            {
                MelnolioProtocolAsyncResult mmAsync = new MelnolioProtocolAsyncResult();
                mmAsync.AsyncState = state;
                callback.Invoke(mmAsync);
                return mmAsync;
            }
        }

        /// <summary>
        /// For non-http schemes the asyncResult argument is not used; the response carries only the
        /// requested URI.
        /// </summary>
        public override WebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            if (_requestUri.Scheme.Equals(MelnolioProtocol.SCHEME_HTTP))
            {
                return base.EndGetResponse(asyncResult);
            }
            else
                return new MelnolioProtocolResponse(this._requestUri);
        }

    }
}
