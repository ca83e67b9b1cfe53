using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A saved layout of sessions (a workspace): its name, icon, where it opens, and the tree of splits and tabs
    /// (Root) that WorkspaceManager lays out when it is launched.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class Workspace
    {
        /// <summary>
        /// Auto (0) leaves the choice to the launch.
        /// </summary>
        public enum WorkspaceLaunchLocation
        {
            Auto,
            InMainWindow,
            InNewWindow,
            AlwaysAsk,
        }

        public Workspace()
        {
        }

        /// <summary>A new workspace laid out as root (a window's splits and tabs as they stand).</summary>
        public Workspace(BaseWorkspaceItem root)
        {
            Root = root;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public WorkspaceLaunchLocation LaunchLocation { get; set; }

        /// <summary>
        /// The icon's bytes when it is a custom image (ImageMD5 is their hash); ImageName names a stock icon instead.
        /// </summary>
        public byte[] Image { get; set; }

        public string ImageMD5 { get; set; }

        public string ImageName { get; set; }

        [XmlIgnore]
        public bool HasImage => Image != null && Image.Length > 0;

        public BaseWorkspaceItem Root { get; set; }
    }
}
