using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// This class is use to sent information to server on only the current user has access
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    public class Repository
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Repository()
        { }

        /// <summary>
        /// Wraps just the repository ID, which is the only data this type carries.
        /// </summary>
        public Repository(Guid id)
        {
            this.ID = id;
        }

        /// <summary>
        /// Gets or sets the repository unique ID.
        /// </summary>
        /// <value>The repository unique ID.</value>
        public Guid ID { get; set; }
    }
}
