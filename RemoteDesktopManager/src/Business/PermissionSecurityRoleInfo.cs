/*
 * Pairs one security right with an override mode and a role list, and copies that state to and
 * from ConnectionPermission. Roles are only exposed when Override is Custom; otherwise the getter
 * yields an empty array, so Clone and ToPermission carry no roles outside Custom mode.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PermissionSecurityRoleInfo
    {
        string[] _roles;

        public PermissionSecurityRoleInfo(SecurityRoleRight right)
        {
            this.Right = right;
        }

        public SecurityRoleOverride Override { get; set; }

        public SecurityRoleRight Right { get; private set; }

        public string[] Roles
        {
            get
            {
                // The stored array is kept whatever the mode, so setting Override back to Custom
                // exposes it again; under Custom it may still be null if never assigned.
                if(Override == SecurityRoleOverride.Custom)
                {
                    return _roles;
                }

                return new string[0];
            }
            set
            {
                _roles = value;
            }
        }

        public PermissionSecurityRoleInfo Clone()
        {
            return new PermissionSecurityRoleInfo(Right)
            {
                Override = this.Override,
                Roles = this.Roles
            };
        }

        public void FromPermission(ConnectionPermission permission)
        {
            // A null permission leaves every property of this instance unchanged.
            if(permission == null)
            {
                return;
            }

            this.Right = permission.Right;
            // The Roles setter stores the value unconditionally, so assigning it before Override
            // loses nothing.
            this.Roles = permission.Roles;
            this.Override = permission.Override;
        }

        public ConnectionPermission ToPermission()
        {
            return new ConnectionPermission()
            {
                Right = this.Right,
                Roles = this.Roles,
                Override = this.Override
            };
        }
    }
}
