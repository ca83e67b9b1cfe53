/*
 * Says where a document's data lives: a link, embedded in the connection or an attachment, or a
 * URL.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum DocumentDataMode
    {
        Link = 0,
        EmbeddedInConnection = 1,
        EmbeddedInAttachment = 2,
        Url = 3,
    }
}
