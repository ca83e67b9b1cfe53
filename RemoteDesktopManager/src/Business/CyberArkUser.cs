/*
 * Builds a user from a JSON object that may use either of two key spellings, such as "id" or
 * "UserId" and "username" or "UserName". FromJson reads each known key when it is present and
 * leaves absent ones at their defaults. Because every setter is private, this factory is the only
 * code that fills the properties.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkUser
    {
        #region Properties

        public bool ComponentUser { get; private set; }

        public bool EnableUser { get; private set; }

        public string ID { get; private set; }

        public string Location { get; private set; }

        public string Source { get; private set; }

        public bool Suspended { get; private set; }

        public string Username { get; private set; }

        public string UserType { get; private set; }

        public List<string> VaultAuthorization { get; private set; } = new();

        #endregion Properties

        #region Methods

        public static CyberArkUser FromJson(JObject json)
        {
            CyberArkUser user = new();

            // Without either id key the method returns at once, with every property at its default
            // and VaultAuthorization empty.
            if (json["id"] != null)
            {
                user.ID = json["id"].Value<string>();
            }
            else if (json["UserId"] != null)
            {
                user.ID = json["UserId"].Value<string>();
            }
            else
            {
                return user;
            }

            // Both spellings are checked independently, so when both appear the PascalCase value
            // overwrites the camelCase one; Source, UserType and Location follow the same pattern.
            if (json["username"] != null)
            {
                user.Username = json["username"].Value<string>();
            }
            if (json["UserName"] != null)
            {
                user.Username = json["UserName"].Value<string>();
            }

            if (json["source"] != null)
            {
                user.Source = json["source"].Value<string>();
            }
            if (json["Source"] != null)
            {
                user.Source = json["Source"].Value<string>();
            }

            if (json["userType"] != null)
            {
                user.UserType = json["userType"].Value<string>();
            }
            if (json["UserTypeName"] != null)
            {
                user.UserType = json["UserTypeName"].Value<string>();
            }

            // ComponentUser, EnableUser and Suspended are read only from camelCase keys, so input
            // using the other spelling leaves them false.
            if (json["componentUser"] != null)
            {
                user.ComponentUser = json["componentUser"].Value<bool>();
            }

            if (json["vaultAuthorization"] != null)
            {
                // Each element is cast to JValue, so the array must hold plain values; a nested
                // object or array element throws InvalidCastException.
                foreach (JValue el in json["vaultAuthorization"])
                {
                    user.VaultAuthorization.Add(el.Value<string>());
                }
            }

            if (json["location"] != null)
            {
                user.Location = json["location"].Value<string>();
            }

            if (json["Location"] != null)
            {
                user.Location = json["Location"].Value<string>();
            }

            if (json["enableUser"] != null)
            {
                user.EnableUser = json["enableUser"].Value<bool>();
            }

            if (json["suspended"] != null)
            {
                user.Suspended = json["suspended"].Value<bool>();
            }

            return user;
        }

        #endregion Methods
    }
}
