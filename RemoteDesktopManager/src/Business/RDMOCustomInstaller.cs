/*
 * Describes one custom installer: creation and optional generation dates, status, name,
 * description, template, owning user and error message. The two date-string properties format
 * their dates with the static DateFormat, which every instance shares.
 */
using Daldevel.Drawing;

using System.Reflection;
using System.Runtime.Serialization.Json;

using System.Xml.Serialization;
namespace Daldevel.RemoteDesktopManager.Business {
    using System;
    using Newtonsoft.Json;
    using System.ComponentModel;

    [Obfuscation]
    public class RDMOCustomInstaller
    {
        public RDMOCustomInstaller()
        {
  
        }

        /// <summary>
        /// Shared by all instances; a null or empty value makes the dates use the general "G"
        /// format.
        /// </summary>
        public static string DateFormat { get; set; }

        public DateTime CreationDate { get; set; }

        public string CreationDateStr
        {
            get
            {
                return this.CreationDate.ToString(RDMOCustomInstaller.DateFormat);
            }

        }


        public string Description { get; set; }

        [DefaultValue("")]
        public string ErrorMessage { get; set; }

        public DateTime? GenerationDate { get; set; }
        
        public string GenerationDateStr
        {
            get
            {
                string strDate = string.Empty;

                // A null GenerationDate gives an empty string.
                if (this.GenerationDate != null)
                    strDate = this.GenerationDate.Value.ToString(RDMOCustomInstaller.DateFormat);

                return strDate;
            }

        }

        public string ID { get; set; }

        public string Name { get; set; }

        public CustomInstallerStatus Status { get; set; }

        /// <summary>
        /// Left out of both XML and JSON output.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Image StatusImage { get; set; }

        public string TemplateName { get; set; }

        public string UserID { get; set; }

        public string UserName { get; set; }
    }
}
