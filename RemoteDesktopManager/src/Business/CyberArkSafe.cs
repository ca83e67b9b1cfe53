/*
 * Represents a safe by name and derives a stable Guid from that name. On the first read of ID, the
 * MD5 hash of the UTF-8 name supplies exactly the 16 bytes a Guid needs, and the result is cached.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkSafe
    {
        #region Fields

        private Guid? id;

        #endregion Fields

        #region Properties

        public string Description { get; set; }

        public Guid ID
        {
            get
            {
                // Once cached, the ID no longer follows later changes to SafeName.
                if (id.HasValue)
                {
                    return id.Value;
                }

                // A null SafeName makes GetBytes throw ArgumentNullException at this point.
                id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(SafeName)));
                return id.Value;
            }
        }

        public string SafeName { get; set; }

        #endregion Properties

        #region Constructors

        public CyberArkSafe(string name)
        {
            SafeName = name;
        }

        #endregion Constructors

        #region Methods

        public override string ToString()
        {
            return SafeName;
        }

        #endregion Methods
    }
}
