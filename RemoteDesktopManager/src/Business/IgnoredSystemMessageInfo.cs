/*
 * Names an ignored system message by its id, with its text optional; XmlSerializer writes both
 * values as the attributes "id" and "msg".
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class IgnoredSystemMessageInfo
    {
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to rebuild the object.
        /// </summary>
        public IgnoredSystemMessageInfo()
        {
        }

        public IgnoredSystemMessageInfo(string id)
        {
            this.DBID = id;
        }

        public IgnoredSystemMessageInfo(string id, string msg)
        {
            this.DBID = id;
            this.Message = msg;
        }

        [XmlAttribute("id")]
        public string DBID
        {
            get;
            set;
        }

        [XmlAttribute("msg")]
        public string Message
        {
            get;
            set;
        }
    }
}
