/*
 * Holds only an integer ID, which starts at zero.
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class CredentialEntity
    {
        public CredentialEntity()
        {
        }

        [DefaultValue(0)]
        public int ID { get; set; }
    }
}
