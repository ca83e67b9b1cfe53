/*
 * Holds the NoMachine connection settings and turns them into and out of an XML string through one
 * shared XmlSerializer, using UTF-8 both ways. The password is kept only as encrypted text in
 * SafePassword. Password encrypts on set and decrypts on get, and it is not serialized.
 */
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn.NoMachineAddOn
{
    public class NoMachineConfiguration
    {
        public enum StartingMethodType
        {
            /// <summary>
            /// Each value has its own description text, so they can be told apart by description.
            /// </summary>
            [Description("WAS_STARTING_PROFILE_FILE")]
            ProfileOnDisk = 0,
            [Description("WAS_STARTING_PROFILE_IN_SESSION")]
            ProfileInSession = 1
        }

        public NoMachineConfiguration()
        {
            // These starting values match the DefaultValue attributes below. XmlSerializer
            // therefore omits them when writing, and elements that are missing keep them when
            // reading.
            this.Profile = string.Empty;
            this.ProfileData = null;
            this.StartingMethod = StartingMethodType.ProfileOnDisk;
            this.Username = string.Empty;
            this.Password = string.Empty;
        }

        static XmlSerializer serializer;
        
        static XmlSerializer Serializer
        {
            get
            {
                // The serializer is built on first use and then shared by FromXml and ToXml.
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(NoMachineConfiguration));
                }

                return serializer;
            }
        }

        public static NoMachineConfiguration FromXml(string parameters)
        {
            // Null or empty text yields default settings instead of a parse error.
            if (string.IsNullOrEmpty(parameters))
            {
                return new NoMachineConfiguration();
            }

            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(parameters)))
            {
                // Malformed XML makes Deserialize throw InvalidOperationException.
                return Serializer.Deserialize(stream) as NoMachineConfiguration;
            }
        }

        public string ToXml()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Serializer.Serialize(memoryStream, this);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        [XmlIgnoreAttribute]
        public string Password
        {
            // Each read decrypts SafePassword again and each write replaces it.
            get => CipherService.Decrypt(SafePassword, Key());
            set => SafePassword = CipherService.Encrypt(value, Key());
        }
        [DefaultValue("")]
        public string Profile { get; set; }

        [DefaultValue(null)]
        public byte[] ProfileData { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(StartingMethodType.ProfileOnDisk)]
        public StartingMethodType StartingMethod { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }

        /// <summary>
        /// Password's get and set both use this key from a fixed seed, so text encrypted with it is
        /// read back with the same key.
        /// </summary>
        private string Key()
        {
            return KeyGenerator.FromSeed(0x101E7F);
        }
    }
}
