/*
 * Pairs a status element with a user element; only the constructor sets them, and both are
 * read-only outside the class.
 */
using System.Xml.Linq;

namespace PM
{
    public class StatusItem
    {
        public XElement Status { get; private set; }
        public XElement User { get; private set; }

        public StatusItem(XElement status, XElement user)
        {
            Status = status;
            User = user;
        }
    }
}
