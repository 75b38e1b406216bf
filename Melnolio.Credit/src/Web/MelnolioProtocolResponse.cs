/*
 * Minimal WebResponse whose only data is the URI it was built with, returned as ResponseUri; all
 * other members are inherited.
 */
using System;
using System.Net;

namespace Melnolio.Credit.Web
{
    public class MelnolioProtocolResponse : WebResponse
    {
        Uri _responseUri = null;

        public MelnolioProtocolResponse(Uri uri)
        {
            this._responseUri = uri;
        }


        public override Uri ResponseUri { get { return _responseUri; } }
    }
}
