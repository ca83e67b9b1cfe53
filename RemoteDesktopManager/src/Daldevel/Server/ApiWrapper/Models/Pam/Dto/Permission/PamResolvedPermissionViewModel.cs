using System;
using System.Collections.Generic;

namespace Daldevel.Server.ApiWrapper.Models.Pam.Dto.Permission
{
    /// <summary>The user's rights on a PAM account as the server resolves them.</summary>
    public class PamResolvedPermissionViewModel
    {
        public bool CanApproveCheckoutRequest { get; set; }

        public bool CanArchiveLog { get; set; }

        public bool CanCreateAccount { get; set; }

        public bool CanCreatePermission { get; set; }

        public bool CanCreateTeamFolder { get; set; }

        public bool CanDeleteAccount { get; set; }

        public bool CanDeletePendingCheckout { get; set; }

        public bool CanDeletePermission { get; set; }

        public bool CanDeleteTeamFolder { get; set; }

        public bool CanExecuteSensitiveData { get; set; }

        public bool CanExportAccount { get; set; }

        public bool CanExportFolder { get; set; }

        public bool CanForceCheckin { get; set; }

        public bool CanListAccount { get; set; }

        public bool CanListTeamFolder { get; set; }

        public bool CanPurgeLog { get; set; }

        public bool CanReadAccount { get; set; }

        public bool CanReadLog { get; set; }

        public bool CanReadPermission { get; set; }

        public bool CanReadSensitiveData { get; set; }

        public bool CanReadTeamFolder { get; set; }

        public bool CanRotateSensitiveData { get; set; }

        public bool CanUpdateAccount { get; set; }

        public bool CanUpdatePermission { get; set; }

        public bool CanUpdateSensitiveData { get; set; }

        public bool CanUpdateTeamFolder { get; set; }

        public bool CanMove { get; set; }

        public bool CanManageAttachment { get; set; }

        public bool CanViewPasswordHistory { get; set; }

        public bool CanViewAttachment { get; set; }

        public bool CanViewHandbook { get; set; }

        public bool CanEditHandbook { get; set; }

        public bool CanDeleteHandbook { get; set; }
    }
}
