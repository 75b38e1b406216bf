/*
 * Creates a MelnolioProtocolRequest for any URI it is given; WebRequest.Create calls it for
 * prefixes it has been registered for through WebRequest.RegisterPrefix.
 */
using System.Net;

namespace Melnolio.Credit.Web
{
    public class MelnolioProtocolRequestFactory 
        : IWebRequestCreate
    {
        public WebRequest Create(System.Uri uri)
        {
            return new MelnolioProtocolRequest(uri);

        }

    }
}
