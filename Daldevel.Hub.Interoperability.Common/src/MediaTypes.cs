/*
 * Exposes HTTP content-type header values for JavaScript, JSON, plain text and XML as static
 * properties.
 */
using System.Net.Http.Headers;

namespace Daldevel.Hub.Interoperability.Common
{
    public class MediaTypes
    {
        /// <summary>
        /// Each getter builds a new header object on every access, so a caller can change the one
        /// it gets without affecting later callers.
        /// </summary>
        public static MediaTypeHeaderValue JavaScriptMediaTypeHeaderValue
        {
            get => new MediaTypeHeaderValue("text/javascript");
        }

        public static MediaTypeHeaderValue JsonMediaTypeHeaderValue
        {
            get => new MediaTypeHeaderValue("application/json");
        }

        public static MediaTypeHeaderValue PlainMediaTypeHeaderValue
        {
            get => new MediaTypeHeaderValue("text/plain");
        }

        public static MediaTypeHeaderValue XmlMediaTypeHeaderValue
        {
            get => new MediaTypeHeaderValue("text/xml");
        }
    }
}
