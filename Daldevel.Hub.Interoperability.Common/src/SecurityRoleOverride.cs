using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// The generated web model holds these integers, so each value must stay fixed.
    /// </summary>
    [AngularModelGenerator]
    public enum SecurityRoleOverride
    {
        Default = 0,
        Custom = 1,
        Inherited = 2,
        Everyone = 3,
        Never = 4,

        // Names the client uses for the same choices.
        InheritFromParent = Inherited,
        Override = Custom,
        None = 18,
        Inherit = Inherited,
        Allow = Everyone,
        Allowed = Everyone,
        Yes = Everyone,
        Granted = Everyone,
        Enabled = Everyone,
        Disable = Never,
        Disallowed = Never,
        No = Never,
        Blocked = Never,
        Deny = Never,
        Denied = Never,
        Role = Custom,
        AdministratorOnly = 5,
        OwnerOnly = 6,
        Read = 7,
        Total = 8,
        TotalLockdown = Total,
        WriteOwner = 9,
        CustomAndInherited = 10,
        WarnRole = 11,
        Strict = 12,
        ParentRestricted = 13,
        ParentGrantedLeaf = 14,
        RoleAllows = 15,
        AllowInheritance = 16,
        DenyAndNoInheritance = 17,
        // No override stored at all (the Hub keeps the field empty).
        Null = 19,
        // The GTK client's overrides: ignore the parent's roles, apply inherit or ignore to the whole
        // subtree, or override with the owner kept.
        Ignore = 20,
        InheritRecursively = 21,
        IgnoreRecursively = 22,
        OverrideOwner = 23,
        // The GTK vault settings' modes: no vault override, or the top vault's roles.
        Disabled = None,
        InheritFromTop = 24,
    }

}
