/*
 * Describes a meta entry that cannot be opened and is placed in the Favorite universal category.
 * External launch, connection overrides, credentials and the credential repository are switched
 * off.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SmartFolderConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public SmartFolderConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_SmartFolder, ConnectionType.SmartFolder, SvgNames.SmartFolder)
        {
            this.SupportExternal = false;
            this.SupportOpen = false;
            this.ConnectionCategory = ConnectionCategory.Meta;
            this.UniversalCategory = ConnectionUniversalCategory.Favorite;
            this.SupportConnectionOverrides = false;
            this.SupportCredentialRepository = false;
            this.SupportCredentials = false;
        }

        /// <summary>
        /// Fixed to the cyan palette for every instance, replacing the palette the base descriptor
        /// would give.
        /// </summary>
        public override ImagePaletteType ImagePaletteType
        {
            get { return ImagePaletteType.Cyan; }
        }
    }
}
