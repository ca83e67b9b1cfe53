/*
 * A BackupHistory entry keyed by an integer ID, which IDString returns as text.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOBackupHistory : BackupHistory
    {
        public RDMOBackupHistory()
        {

        }

        public int ID { get; set; }

        public override string IDString => ID.ToString();
    }
}
