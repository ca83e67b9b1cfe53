/*
 * Maps a local key code and modifier masks to a remote key code and masks, with an on/off flag,
 * for XML storage.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class MappedShortcut
    {
        public MappedShortcut()
        {
            // These values match the DefaultValue attributes, so a new instance writes none of
            // these properties, and any absent element keeps the value set here.
            Enabled = true;
            LocalKeyCode = -1;
            LocalMasks = 0;
            RemoteKeyCode = -1;
            RemoteMasks = 0;
        }

        [DefaultValue(true)]
        public bool Enabled { get; set; }

        [DefaultValue(-1)]
        public int LocalKeyCode { get; set; }

        [DefaultValue(0)]
        public uint LocalMasks { get; set; }

        [DefaultValue(-1)]
        public int RemoteKeyCode { get; set; }

        [DefaultValue(0)]
        public uint RemoteMasks { get; set; }
    }
}
