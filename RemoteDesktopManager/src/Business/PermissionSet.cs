using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A named set of entry rights a temporary access request can ask for; Permissions lists the rights it grants.</summary>
    public class PermissionSet
    {
        public PermissionSet()
        {
        }

        public PermissionSet(string id)
        {
            ID = id;
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public string DisplayName => Name;

        public bool View { get; set; }

        public bool Add { get; set; }

        public bool Edit { get; set; }

        public bool Delete { get; set; }

        public bool Execute { get; set; }

        public bool Attachment { get; set; }

        public bool EditAttachment { get; set; }

        public bool Handbook { get; set; }

        public bool EditHandbook { get; set; }

        public bool DeleteHandbook { get; set; }

        public bool ConnectionHistory { get; set; }

        public bool ViewPassword { get; set; }

        public bool ViewSensitiveInformation { get; set; }

        public bool ReadLogs { get; set; }

        public bool ForceCheckin { get; set; }

        public bool ResetPassword { get; set; }

        public bool Checkout { get; set; }

        public bool Move { get; set; }

        public bool EditSecurity { get; set; }

        public bool PasswordHistory { get; set; }

        public bool EditInformation { get; set; }

        public bool RemoteTools { get; set; }

        public bool Inventory { get; set; }

        public bool ApproveCheckoutRequest { get; set; }

        public bool EditSessionRecordingConfiguration { get; set; }

        public bool EditVPNSSHGatewayConfiguration { get; set; }

        public SecurityRoleRight[] Permissions
        {
            get
            {
                var rights = new List<SecurityRoleRight>();
                void AddIf(bool granted, SecurityRoleRight right)
                {
                    if (granted)
                        rights.Add(right);
                }

                AddIf(View, SecurityRoleRight.View);
                AddIf(Add, SecurityRoleRight.Add);
                AddIf(Edit, SecurityRoleRight.Edit);
                AddIf(Delete, SecurityRoleRight.Delete);
                AddIf(Execute, SecurityRoleRight.Execute);
                AddIf(Attachment, SecurityRoleRight.Attachment);
                AddIf(EditAttachment, SecurityRoleRight.EditAttachment);
                AddIf(Handbook, SecurityRoleRight.Handbook);
                AddIf(EditHandbook, SecurityRoleRight.EditHandbook);
                AddIf(DeleteHandbook, SecurityRoleRight.DeleteHandbook);
                AddIf(ConnectionHistory, SecurityRoleRight.ConnectionHistory);
                AddIf(ViewPassword, SecurityRoleRight.ViewPassword);
                AddIf(ViewSensitiveInformation, SecurityRoleRight.ViewSensitiveInformation);
                AddIf(ReadLogs, SecurityRoleRight.ViewLogs);
                AddIf(ForceCheckin, SecurityRoleRight.ForceCheckIn);
                AddIf(ResetPassword, SecurityRoleRight.ChangePassword);
                AddIf(Checkout, SecurityRoleRight.CheckoutLockout);
                AddIf(Move, SecurityRoleRight.Move);
                AddIf(EditSecurity, SecurityRoleRight.EditSecurity);
                AddIf(PasswordHistory, SecurityRoleRight.PasswordHistory);
                AddIf(EditInformation, SecurityRoleRight.EditInformation);
                AddIf(RemoteTools, SecurityRoleRight.RemoteTools);
                AddIf(Inventory, SecurityRoleRight.Inventory);
                AddIf(ApproveCheckoutRequest, SecurityRoleRight.ApproveCheckoutRequest);
                AddIf(EditSessionRecordingConfiguration, SecurityRoleRight.EditSessionRecordingConfiguration);
                return rights.ToArray();
            }
        }
    }
}
