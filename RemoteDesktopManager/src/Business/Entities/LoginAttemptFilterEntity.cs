/*
 * Carries the criteria for a login-attempt query as serializable properties. No constructor
 * assigns the strings, so a new instance holds null in each; DefaultValue("") only tells
 * serializers and designers which value counts as the default and does not assign it.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class LoginAttemptFilterEntity
    {
        [DefaultValue(null)]
        public DateTime? EndDate { get; set; }
        [DefaultValue("")]
        public string FailType { get; set; }

        [DefaultValue("")]
        public string FilterName { get; set; }
        
        [DefaultValue("")]
        public string IP { get; set; }

        [DefaultValue("")]
        public string Platform { get; set; }

        [DefaultValue("")]
        public string Source { get; set; }

        [DefaultValue(null)]
        public DateTime? StartDate { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }
    }
}
