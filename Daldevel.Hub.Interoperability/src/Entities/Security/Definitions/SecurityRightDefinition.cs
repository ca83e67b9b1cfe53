/*
 * Represents a closed set of security rights, each wrapping a short key string that begins with
 * "!". Each static property creates a new instance on every read, so instances are compared by
 * their key through Equals and GetHashCode rather than by reference. GetSecurityRightDefinitions
 * gathers all 22 rights into one array, and GetSecurityRightDefinition searches that array to turn
 * a stored key string back into a definition.
 */
using System.Linq;

namespace Daldevel.Hub.Interoperability.Entities.Security.Definitions
{
    public class SecurityRightDefinition
    {
        /// <summary>
        /// Private, so only the properties below can create instances and no other key can enter
        /// the set.
        /// </summary>
        private SecurityRightDefinition(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>
        /// Every read returns a new object, so comparing two reads with == (not overloaded here)
        /// yields false; use Equals, which compares Value.
        /// </summary>
        public static SecurityRightDefinition ViewRightKey => new SecurityRightDefinition("!View");
        public static SecurityRightDefinition ViewPasswordRightKey => new SecurityRightDefinition("!ViewPwd");
        public static SecurityRightDefinition UsePasswordRightKey => new SecurityRightDefinition("!UsePwd");
        public static SecurityRightDefinition EditRightKey => new SecurityRightDefinition("!Edit");
        public static SecurityRightDefinition AddRightKey => new SecurityRightDefinition("!Add");
        public static SecurityRightDefinition DeleteRightKey => new SecurityRightDefinition("!Delete");
        public static SecurityRightDefinition ViewAttachmentsRightKey => new SecurityRightDefinition("!ViewAttach");
        public static SecurityRightDefinition ManageAttachmentsRightKey => new SecurityRightDefinition("!ManageAttach");
        public static SecurityRightDefinition EditSecurityRightKey => new SecurityRightDefinition("!EditSecu");
        public static SecurityRightDefinition ViewSecurityRightKey => new SecurityRightDefinition("!ViewSecu");
        public static SecurityRightDefinition ViewPasswordHistoryKey => new SecurityRightDefinition("!ViewPwdHist");
        public static SecurityRightDefinition ClearPasswordHistoryKey => new SecurityRightDefinition("!ClearPwdHist");
        public static SecurityRightDefinition ViewHandbookRightKey => new SecurityRightDefinition("!ViewHdbk");
        public static SecurityRightDefinition ManageHandbookRightKey => new SecurityRightDefinition("!ManageHdbk");
        public static SecurityRightDefinition ViewHistoryRightKey => new SecurityRightDefinition("!ViewHist");
        public static SecurityRightDefinition ViewLogsRightKey => new SecurityRightDefinition("!ViewLog");
        public static SecurityRightDefinition AddRepositoryRightKey => new SecurityRightDefinition("!AddRepo");
        public static SecurityRightDefinition ManagePasswordTemplateRightKey => new SecurityRightDefinition("!ManagePwdTemp");
        public static SecurityRightDefinition ManageUserRoleRightKey => new SecurityRightDefinition("!ManageUserRole");
        public static SecurityRightDefinition EditDefinitionsRightKey => new SecurityRightDefinition("!EditDef");
        public static SecurityRightDefinition AddDefinitionsRightKey => new SecurityRightDefinition("!AddDef");
        public static SecurityRightDefinition DeleteDefinitionsRightKey => new SecurityRightDefinition("!DeleteDef");

        /// <summary>
        /// Builds a fresh array of new instances on each call, in declaration order, so callers may
        /// change it without affecting later calls.
        /// </summary>
        public static SecurityRightDefinition[] GetSecurityRightDefinitions()
        {
            return new[]
            {
                ViewRightKey, 
                ViewPasswordRightKey, 
                UsePasswordRightKey, 
                EditRightKey, 
                AddRightKey, 
                DeleteRightKey, 
                ViewAttachmentsRightKey,
                ManageAttachmentsRightKey, 
                EditSecurityRightKey, 
                ViewSecurityRightKey, 
                ViewPasswordHistoryKey,
                ClearPasswordHistoryKey, 
                ViewHandbookRightKey, 
                ManageHandbookRightKey, 
                ViewHistoryRightKey, 
                ViewLogsRightKey,
                AddRepositoryRightKey, 
                ManagePasswordTemplateRightKey,
                ManageUserRoleRightKey,
                EditDefinitionsRightKey, 
                AddDefinitionsRightKey, 
                DeleteDefinitionsRightKey,
            };
        }

        public static SecurityRightDefinition GetSecurityRightDefinition(string securityRight)
        {
            // The match is exact and case-sensitive: "!View" yields the view right, while "!view",
            // an unknown key, empty or null yields null.
            return GetSecurityRightDefinitions().FirstOrDefault(sr => sr.Value == securityRight);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            SecurityRightDefinition p = obj as SecurityRightDefinition;

            if (p == null) return false;

            // Overload resolution selects the protected typed Equals, and p is already known to be
            // non-null at this point.
            return Equals(p);
        }

        protected bool Equals(SecurityRightDefinition other)
        {
            // Ordinal string comparison of the keys; other must be non-null, which the object
            // overload guarantees before calling.
            return Value == other.Value;
        }

        public override int GetHashCode()
        {
            // Hashes the same key that Equals compares, so equal definitions land in the same
            // bucket and work as dictionary or set keys.
            return Value != null ? Value.GetHashCode() : 0;
        }

        public override string ToString()
        {
            // Returns the raw key, e.g. "!EditSecu" for the edit-security right, which is the form
            // GetSecurityRightDefinition accepts back.
            return Value;
        }
    }
}
