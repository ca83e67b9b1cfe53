/*
 * Maps item type values to icon names and display labels, and decides whether a connection type
 * should be hidden. The two IsExcludedType overloads apply layered checks in a fixed order. Each
 * checks the global options first, then the data source settings of the passed engine or, if none
 * is passed, the current data source engine. The string form then also hides session tools that
 * are not visible. The descriptor form instead first rejects removed descriptors and later rejects
 * types that need a gateway the data source does not support.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using Newtonsoft.Json;

using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class ItemTypeManager
{
    public static string GetItemTypeSvgName(ItemTypeEnum itemType)
    {
        switch (itemType)
        {
            case ItemTypeEnum.Contact:
                return SvgNames.Contact;
            case ItemTypeEnum.Credential:
                return SvgNames.Credentials;
            case ItemTypeEnum.Document:
                return SvgNames.Document;
            case ItemTypeEnum.Group:
                return SvgNames.Group;
            case ItemTypeEnum.DataEntry:
                return SvgNames.DataEntry;
            case ItemTypeEnum.SessionTool:
                return SvgNames.SessionTool;
            case ItemTypeEnum.VPN:
                return SvgNames.VPN2;
            case ItemTypeEnum.Sync:
                return SvgNames.Sync;
            case ItemTypeEnum.Tool:
                return SvgNames.Tools2;

            // Every value without its own case, such as Inventory, Template or Import, falls back
            // to the session icon.
            default:
                return SvgNames.Session;
        }
    }

    public static string GetItemTypeText(ItemTypeEnum itemType)
    {
        switch (itemType)
        {
            case ItemTypeEnum.Contact:
                return BusinessResources.ConnectionType_Contact;
            case ItemTypeEnum.Credential:
                return UIResources.gbCredentialManagement;
            case ItemTypeEnum.Document:
                return BusinessResources.ConnectionType_Document;
            case ItemTypeEnum.Group:
                return BusinessResources.ConnectionType_Group;
            case ItemTypeEnum.DataEntry:
                return BusinessResources.ConnectionType_DataEntry;
            case ItemTypeEnum.SessionTool:
                return BusinessResources.ConnectionType_SessionTool;
            case ItemTypeEnum.Inventory:
                return UIResources.gbInventoryManagement;
            case ItemTypeEnum.RemoteManagement:
                return UIResources.lblRemoteManagement;
            case ItemTypeEnum.Template:
                return UIResources.lblTemplate;
            case ItemTypeEnum.Import:
                return UIResources.lblImport;
            case ItemTypeEnum.VPN:
                return BusinessResources.ConnectionType_VPN;
            case ItemTypeEnum.Sync:
                return BusinessResources.ConnectionType_Sync;
            case ItemTypeEnum.Miscellaneous:
                return UIResources.lblMiscellaneous;
            case ItemTypeEnum.PrivilegeManagement:
                return UIResources.gbPrivilegeAccessManagement;
            case ItemTypeEnum.Tool:
                // Tool reuses the Miscellaneous label instead of having one of its own.
                return UIResources.lblMiscellaneous;

            default:
                return UIResources.lblSession;
        }
    }

    public static bool IsExcludedType(string typeID, ConnectionEngine? engine = null)
    {
        // A null or empty ID is never excluded, and it returns before any option or engine lookup.
        if (string.IsNullOrEmpty(typeID))
        {
            return false;
        }

        if (OptionManager.Options.IsExludedType(typeID))
        {
            return true;
        }
        
        var currentEngine = engine ?? EngineCurrencyManager.DataSourceEngine;

        // The property pattern binds the settings only when they are non-null, so an engine
        // without settings skips this check.
        if (currentEngine.DataSourceSettings is { } dataSourceSettings && dataSourceSettings.IsExcludedType(typeID))
        {
            return true;
        }

        // This check runs only after both settings layers have failed to exclude the type.
        if (!SessionToolManager.IsSessionToolVisible(typeID))
        {
            return true;
        }

        return false;
    }

    // Any type not supported must be excluded
    public static bool IsExcludedType(IConnectionTypeDescriptor? descriptor, ConnectionEngine? engine = null)
    {
        // The pattern fails for a null descriptor too, so null counts as excluded, unlike the
        // string overload. The lines below can therefore use the descriptor without null checks.
        if (descriptor is not { IsSupported: true, IsRemoved: false})
        {
            return true;
        }

        if (OptionManager.Options.IsExludedType(descriptor.TypeID))
        {
            return true;
        }

        engine ??= EngineCurrencyManager.DataSourceEngine;

        // Null settings make the expression false through the null-coalescing operator.
        if (engine.DataSourceSettings?.IsExcludedType(descriptor.TypeID) ?? false)
        {
            return true;
        }
        
        // Only types that require the gateway are excluded when the data source cannot provide
        // one.
        if (!engine.DataSource.DaldevelGateway.IsSupported &&
            ConnectionManager.RequiresDaldevelGateway(descriptor.TypeID))
        {
            return true;
        }
        
        return false;
    }
}
