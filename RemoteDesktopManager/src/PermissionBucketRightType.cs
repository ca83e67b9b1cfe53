/*
 * Lists the states a permission right can take: Everyone and Never, granted or denied, allowed or
 * disallowed, with variants for custom, inherited, default or explicit sources.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum PermissionBucketRightType
    {
        Everyone,
        EveryoneInherited,
        Never,
        NeverInherited,
        GrantedCustom,
        DeniedCustom,
        GrantedInherited,
        DeniedInherited,
        GrantedDefault,
        DeniedDefault,
        Allowed,
        AllowedInherited,
        AllowedDefaultValue,
        DisallowedDefaultValue,
        AllowedCustom,
        DisallowedCustom,
        DisallowedInherited,
        DisallowedExplicit,
    }
}
