/*
 * Maps one row of user roaming setting data into an object whose audit name fields start empty and
 * whose ID starts as a new Guid. ToEntity is the static entry point: it returns null for a null
 * row, otherwise builds a default instance and lets FromDataRow overwrite it column by column, so
 * the row's ID replaces the constructor's fresh ID. FromDataRow can also be called on an existing
 * instance to refresh it in place.
 */
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities.Database
{
    public class UserRoamingSettingEntity
    {
        /// <summary>
        /// The empty strings match the DefaultValue attributes below, so a new entity starts out
        /// equal to its declared defaults.
        /// </summary>
        public UserRoamingSettingEntity()
        {
            this.CreatedByLoggedUserName = string.Empty;
            this.CreatedByUserName = string.Empty;
            this.ID = Guid.NewGuid();
            this.ModifiedLoggedUserName = string.Empty;
            this.ModifiedUserName = string.Empty;
        }

        [DefaultValue("")]
        public string CreatedByLoggedUserName { get; set; }

        [DefaultValue("")]
        public string CreatedByUserName { get; set; }

        public DateTime CreationDate { get; set; }

        public Guid ID { get; set; }

        public string CacheID { get; set; }

        public DateTime? ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUserName { get; set; }

        public string Setting { get; set; }

        public UserRoamingSettingType SettingType { get; set; }

        public Guid UserID { get; set; }

        public static UserRoamingSettingEntity ToEntity(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            UserRoamingSettingEntity setting = new UserRoamingSettingEntity();
            setting.FromDataRow(row);

            return setting;
        }

        /// <summary>
        /// A null row is ignored and the instance keeps every current value; no exception is
        /// raised.
        /// </summary>
        public void FromDataRow(DataRow row)
        {
            if (row == null)
            {
                return;
            }

            this.ID = row.GetValueEx<Guid>("ID");
            this.CreatedByLoggedUserName = row.GetValueEx<string>("CreatedByLoggedUserName");
            this.CreatedByUserName = row.GetValueEx<string>("CreatedByUserName");
            this.CreationDate = row.GetValueEx<DateTime>("CreationDate");
            // A missing value stays null, so an unmodified setting has no modified date.
            this.ModifiedDate = row.GetValueEx<DateTime?>("ModifiedDate");
            this.ModifiedLoggedUserName = row.GetValueEx<string>("ModifiedLoggedUserName");
            this.ModifiedUserName = row.GetValueEx<string>("ModifiedUserName");
            this.Setting = row.GetValueEx<string>("Setting");

        }
    }
}
