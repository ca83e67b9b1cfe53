namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The answer of a security check before an entry is added, edited, moved or deleted: the save
    /// mode asked for, why it is refused (None when allowed), and the group that refused it.
    /// </summary>
    public class CanSaveResult
    {
        public enum ValidationError
        {
            None,
            AccessDatasourceDenied,
            AccessDenied,
            AccessEntryDenied,
            CannotCreateVaultsAtRoot,
            CannotDropFolderInThisDepartement,
            CrossDepartment,
            CurrentRoleHasInsufficientRights,
            DataSourceReadOnly,
            DifferentDepartment,
            DifferentDepartment_Strict,
            Empty,
            EntryCollectionInEmptyGroup,
            EntryCollectionInRoot,
            EntryDepartment,
            HasAncestorWithInsufficientRoles,
            IsReadOnly,
            MissingUserSecurityRolesInGroup,
            NoEditPermissionInSelectedGroup,
            PrivateVault,
            PropertyValueIsDifferentFromParentGroup,
            Restricted,
            RootCannotContainsConnection,
            RootGroup,
            RootNotAllowed,
            Undefined
        }

        public CanSaveResult(SaveMode mode, ValidationError error = ValidationError.None, string deniedGroupName = null)
        {
            Mode = mode;
            Error = error;
            DeniedGroupName = deniedGroupName;
        }

        public string DeniedGroupName { get; set; }

        public ValidationError Error { get; set; }

        /// <summary>
        /// Set when the refusal comes from the target group rather than from the entry itself.
        /// </summary>
        public bool IsDeniedInGroup { get; set; }

        public string[] MissingSecurityGroupNames { get; set; }

        public string[] MissingSecurityGroups { get; set; }

        public SaveMode Mode { get; }

        /// <summary>
        /// True when the save is allowed.
        /// </summary>
        public bool Result => Error == ValidationError.None;
    }
}
