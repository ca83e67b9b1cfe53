/*
 * Represents a platform by its ID, with optional description and name.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkPlatform
    {
        #region Properties

        public string Description { get; set; }
        public string ID { get; set; }
        public string PlatformName { get; set; }

        #endregion Properties

        #region Constructors

        public CyberArkPlatform(string id)
        {
            ID = id;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the ID rather than PlatformName, so list controls and string formatting show the
        /// identifier; a null id gives null.
        /// </summary>
        public override string ToString()
        {
            return ID;
        }

        #endregion Methods
    }
}
