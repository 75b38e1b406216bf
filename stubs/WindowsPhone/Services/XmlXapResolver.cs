// Stand-in for the phone's System.Xml.XmlXapResolver: a relative name resolves to the app's packaged file (Properties/ first, as the project keeps WMAppManifest.xml).
using System.IO;
using Microsoft.Phone.Host;

namespace System.Xml
{
    public class XmlXapResolver : XmlUrlResolver
    {
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            if (baseUri != null || Uri.IsWellFormedUriString(relativeUri, UriKind.Absolute)) return base.ResolveUri(baseUri, relativeUri);
            string directory = PhoneHost.PackageDirectory, name = relativeUri.TrimStart('/');
            string path = Path.Combine(directory, "Properties", name);
            return new Uri(File.Exists(path) ? path : Path.Combine(directory, name));
        }
    }
}
