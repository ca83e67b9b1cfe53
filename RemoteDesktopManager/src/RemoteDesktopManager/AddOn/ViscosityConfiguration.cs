/*
 * Stores the name of one Viscosity connection and converts it to and from XML with the same
 * pattern as SophosVPNConfiguration: a lazily built static XmlSerializer for ToXml and
 * SerializationManager for FromXml.
 */
using Daldevel.Utils;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn
{
    public class ViscosityConfiguration
    {
        /// <summary>
        /// Sets the empty string that DefaultValue declares, so an unnamed connection writes no
        /// ConnectionName element.
        /// </summary>
        public ViscosityConfiguration()
        {
            this.ConnectionName = string.Empty;
        }

        #region Properties
        [DefaultValue("")]
        public string ConnectionName
        {
            get;
            set;
        }
        #endregion

        #region Methods

        public static ViscosityConfiguration FromXml(string parameters)
        {
            return Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<ViscosityConfiguration>(parameters, true);
        }

        public string ToXml()
        {
            // Bytes from the memory buffer are decoded as UTF-8 into the returned string.
            using (MemoryStream stm = new MemoryStream())
            {
                ViscosityConfiguration.Serializer.Serialize(stm, this);
                return Encoding.UTF8.GetString(stm.ToArray());
            }
        }

        #endregion

        #region Variables

        private static XmlSerializer serializer;

        private static XmlSerializer Serializer
        {
            get
            {
                // Created once and reused on later calls.
                if (ViscosityConfiguration.serializer == null)
                {
                    ViscosityConfiguration.serializer = new XmlSerializer(typeof(ViscosityConfiguration));
                }

                return ViscosityConfiguration.serializer;
            }
        }
        #endregion
    }
}
