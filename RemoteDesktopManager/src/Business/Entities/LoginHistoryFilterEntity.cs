/*
 * Carries the criteria for a login-history query as serializable properties. The constructor sets
 * the strings to empty text and StartDate to the local time at construction, so a new filter
 * starts from now with no end date; as that start is not null, a serializer honouring
 * DefaultValue(null) still writes it.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class LoginHistoryFilterEntity
    {
        public LoginHistoryFilterEntity()
        {
            Platform = string.Empty;
            Source = string.Empty;
            UserName = string.Empty;
            FilterName = string.Empty;
            StartDate = DateTime.Now;
            Valid = null;
        }
        [DefaultValue(null)]
        public DateTime? EndDate { get; set; }
        [DefaultValue("")]
        public string FilterName { get; set; }
        [DefaultValue("")]
        public string Platform { get; set; }
        [DefaultValue("")]
        public string Source { get; set; }
        [DefaultValue(null)]
        public DateTime? StartDate { get; set; }
        [DefaultValue("")]
        public string UserName { get; set; }
        public bool? Valid { get; set; }
    }
}
