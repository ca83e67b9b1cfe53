/*
 * Describes one remote computer from the team listing, with its UUID, name and host, and turns its
 * OnlineStatus flag into the small icon and tooltip text shown for it.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.AddOn
{
    public class SplashtopComputer
    {
        /// <summary>
        /// OnlineStatus defaults to false, so a computer built without status information shows as
        /// offline.
        /// </summary>
        public SplashtopComputer(string uuid, string name, string host, bool onlineStatus = false)
        {
            this.Uuid = uuid;
            this.Name = name;
            this.Host = host;
            this.OnlineStatus = onlineStatus;
        }

        public string Host { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Recomputed on each read from OnlineStatus: the session icon when online, or the
        /// disabled-session icon in its disabled palette when offline.
        /// </summary>
        public Image ObjectImage
        {
            get
            {
                if (this.OnlineStatus)
                {
                    return ImageResources.GetSvgSmallImage(SvgNames.Session, ImagePaletteType.ConnectionType);
                }
                else
                {
                    return ImageResources.GetSvgSmallImage(SvgNames.DisableSession, ImagePaletteType.ConnectionTypeDisable);
                }
            }
        }

        public bool OnlineStatus { get; set; }

        public string Uuid { get; set; }

        public string GetStatusImageToolTip()
        {
            if (this.OnlineStatus)
            {
                return UIResources.lblOnline;
            }

            return UIResources.lblOffline;
        }
    }
}
