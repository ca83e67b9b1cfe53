namespace Daldevel.RemoteDesktopManager.Managers
{
    public enum LDAPScope
    {
        Base,
        LDAP_SCOPE_SUBTREE,
        ONE,
        OneLevel,
        SCOPE_ONE,
        SCOPE_SUB,
        SCOPE_SUBTREE,
        SUBTREE,
        Subtree,
        WholeSubtree,
    }
}
