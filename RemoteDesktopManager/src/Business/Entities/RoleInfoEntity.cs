/*
 * Represents a role as a kind of user entry built on UserInfoEntity. A new role is enabled, with
 * empty name and description and a fresh ID; GetMetaData extends the base metadata, and
 * LoadCustomSecurity parses the inherited CustomSecurity value once into a private cached object.
 */
using System;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RoleInfoEntity : UserInfoEntity
    {
        private CustomSecurity customSecurityValue;

        public RoleInfoEntity()
        {
            Description = string.Empty;
            Name = string.Empty;
            IsEnabled = true;

            ID = Guid.NewGuid();
        }

        public string Description { get; set; }
        public bool IsFromActiveDirectory { get; set; }

        /// <summary>
        /// Takes what the base builds, then sets Description and UserType from this role.
        /// </summary>
        public override UserMetaData GetMetaData()
        {
            var metadata = base.GetMetaData();
            metadata.Description = this.Description;
            // The text form UserInfoEntity gives ("User"), for a role.
            metadata.UserType = "Role";
            return metadata;
        }

        public void LoadCustomSecurity()
        {
            // Only the first call parses; once the cache is filled, later calls do nothing, so
            // changes to CustomSecurity or IsAdministrator after that are not picked up.
            if (this.customSecurityValue == null)
            {
                this.customSecurityValue = this.CustomSecurity.FromXml<CustomSecurity>(true);
                // For administrators, four permissions are forced on after parsing, whatever the
                // parsed value held.
                if (this.IsAdministrator)
                {
                    this.customSecurityValue.AllowDragAndDrop = true;
                    this.customSecurityValue.CanExport = true;
                    this.customSecurityValue.CanImport = true;
                    this.customSecurityValue.CanViewInformations = true;
                }
            }
        }
    }
}
