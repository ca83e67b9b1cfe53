using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry status (locked, disabled, warning, expired...): how it changes opening the entry,
    /// the message shown by default, and its images.
    /// </summary>
    public class ConnectionStatusDescriptor : StatusDescriptor
    {
        public ConnectionStatusDescriptor(string id, string name, ConnectionStatusBehavior behavior, string defaultMessage, Image smallImage, Image largeImage, string svgName) : base(id, name)
        {
            Behavior = behavior;
            DefaultMessage = defaultMessage;
            SmallImage = smallImage;
            LargeImage = largeImage;
            SvgName = svgName;
        }

        public ConnectionStatusBehavior Behavior { get; }

        public string DefaultMessage { get; }

        /// <summary>
        /// A status only administrators and vault owners may set (the GTK session menu offers no button for it).
        /// </summary>
        public bool IsAdminOrVaultOwnerOnly { get; set; }

        public ImagePaletteType ImagePaletteType { get; set; } = ImagePaletteType.Default;

        public Image LargeImage { get; }

        public Image SmallImage { get; }

        public string SvgName { get; }
    }
}
