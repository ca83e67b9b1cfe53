using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base class for Twilio resources
    /// </summary>
    public abstract class TwilioBase
    {
        //code or message set in case of exception returned as part of the response
        private RestException m_RestException;
        /// <summary>
        /// Not serialized to XML; it is set locally rather than read from the response.
        /// </summary>
        private Uri m_Uri;

        /// <summary>
        /// Exception property allows bubble up of Exception detail in the Response object
        /// </summary>
        public RestException RestException
        {
            get { return m_RestException; }
            set { m_RestException = value; }
        }

        [XmlIgnore]
        public Uri Uri
        {
            get { return m_Uri; }
            set { m_Uri = value; }
        }
    }

    /// <summary>
    /// The error a Twilio response carries instead of its resource.
    /// </summary>
    public class RestException
    {
        public string Message { get; set; }
    }
}
