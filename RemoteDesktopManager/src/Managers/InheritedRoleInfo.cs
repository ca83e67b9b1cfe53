/*
 * Holds an immutable pair of display text and parent name for an inherited role; the text is
 * either given directly or looked up as the localized name of a SecurityRoleOverride value.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class InheritedRoleInfo
    {
        private InheritedRoleInfo()
        {
            Text = String.Empty;
            Parent = String.Empty;
        }

        public InheritedRoleInfo(SecurityRoleOverride roleOverride, String parent)
        {
            Text = Daldevel.RemoteDesktopManager.Kernel.LocalizationService.GetEnumText<SecurityRoleOverride>(roleOverride);
            Parent = parent;
        }

        public InheritedRoleInfo(String text, String parent)
        {
            Text = text;
            Parent = parent;
        }

        /// <summary>
        /// Single shared instance with both strings empty, exposed through Empty.
        /// </summary>
        private static readonly InheritedRoleInfo empty = new InheritedRoleInfo();

        public static InheritedRoleInfo Empty
        {
            get
            {
                return empty;
            }
        }

        public String Parent { get; private set; }
        public String Text { get; private set; }
    }
}
