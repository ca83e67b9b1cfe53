/*
 * Settings for a connection type with a host, an edition choice and a flag to close other
 * instances. The constructor sets Host to empty and Edition to Default so both equal their
 * DefaultValue and are left out of XML when unchanged.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class RDCommanderConnection : BaseConnection
    {
        public RDCommanderConnection()
        {
            Host = string.Empty;
            Edition = RDCommanderEdition.Default;
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool CloseOtherInstances { get; set; }

        [System.ComponentModel.DefaultValue(RDCommanderEdition.Default)]
        public RDCommanderEdition Edition { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }
    }
}
