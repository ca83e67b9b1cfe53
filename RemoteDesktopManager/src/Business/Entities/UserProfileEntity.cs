/*
 * Holds a user's profile and builds one from a data row, a role info entity or a user info entity.
 * Each static ToEntity overload returns null for null input. Otherwise it creates a profile, whose
 * constructor sets empty strings and a fresh ID, and passes it to the matching From method, which
 * overwrites UserID and possibly ID. Shared settings live as an array and are read and written as
 * JSON text through SharedSettings.
 */
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class UserProfileEntity
	{
		/// <summary>The settings the user shares with the data source's other users.</summary>
		[System.Xml.Serialization.XmlIgnore]
		public SharedSetting[] SharedSettingEntities { get; set; } = Array.Empty<SharedSetting>();

		/// <summary>The shared settings as the JSON the profile's row stores; empty text for none.</summary>
		public string SharedSettings
		{
			// A null or empty array gives empty text rather than "[]", so a profile without shared
			// settings stores nothing.
			get => SharedSettingEntities == null || SharedSettingEntities.Length == 0 ? string.Empty : Newtonsoft.Json.JsonConvert.SerializeObject(SharedSettingEntities);
			// Null or whitespace text gives an empty array, and so does JSON "null", because it
			// deserializes to null and the ?? replaces it. After any successful set,
			// SharedSettingEntities is non-null. Malformed JSON throws from Newtonsoft.
			set => SharedSettingEntities = string.IsNullOrWhiteSpace(value) ? Array.Empty<SharedSetting>() : Newtonsoft.Json.JsonConvert.DeserializeObject<SharedSetting[]>(value) ?? Array.Empty<SharedSetting>();
		}

		/// <summary>
		/// GravatarUrl is not set here, so it stays null until FromDataRow's full branch or a
		/// caller assigns it.
		/// </summary>
		public UserProfileEntity()
		{
			this.Address = string.Empty;
			this.CellPhone = string.Empty;
			this.CompanyName = string.Empty;
			this.CountryCode = string.Empty;
			this.CountryName = string.Empty;
			this.Culture = string.Empty;
			this.Department = string.Empty;
			this.Fax = string.Empty;
			this.FirstName = string.Empty;
			this.GravatarEmail = string.Empty;
			this.ID = Guid.NewGuid();
			this.JobTitle = string.Empty;
			this.LastName = string.Empty;
			this.Phone = string.Empty;
			this.Serial = string.Empty;
			this.State = string.Empty;
			this.Workphone = string.Empty;
		}

		[DefaultValue("")]
		public string Address { get; set; }

		public UsageProfile UsageProfile { get; set; }

		[DefaultValue("")]
		public string CellPhone { get; set; }

		[DefaultValue("")]
		public string CompanyName { get; set; }

		[DefaultValue("")]
		public string CountryCode { get; set; }

		[DefaultValue("")]
		public string CountryName { get; set; }

		public DateTime CreationDate { get; set; }

		[DefaultValue("")]
		public string Culture { get; set; }

		[DefaultValue("")]
		public string Department { get; set; }

		[DefaultValue("")]
		public string Fax { get; set; }

		[DefaultValue("")]
		public string FirstName { get; set; }

		[DefaultValue("")]
		public string GravatarEmail { get; set; }

		public Guid ID { get; set; }

		[DefaultValue("")]
		public string JobTitle { get; set; }

		[DefaultValue("")]
		public string LastName { get; set; }

		[DefaultValue("")]
		public string Phone { get; set; }

		[DefaultValue("")]
		public string Serial { get; set; }

		[DefaultValue("")]
		public string State { get; set; }

        [DefaultValue(false)]
		public bool SubscribeToNewsletter { get; set; }

		public Guid UserID { get; set; }

		[DefaultValue("")]
		public string Workphone { get; set; }

		[DefaultValue("")]
		public string GravatarUrl { get; set; }

		/// <summary>
		/// Trim drops the joining space when a name part is empty: "Ann" and "" give "Ann", and two
		/// empty names give "".
		/// </summary>
		public string FullName
		{
			get { return (FirstName + " " + LastName).Trim(); }
		}

		public static UserProfileEntity ToEntity(RoleInfoEntity roleInfo)
		{
			if (roleInfo == null)
			{
				return null;
			}

			UserProfileEntity entity = new UserProfileEntity();
			entity.FromRoleInfoEntity(roleInfo);
			return entity;
		}

		public static UserProfileEntity ToEntity(UserInfoEntity userInfo)
		{
			if (userInfo == null)
			{
				return null;
			}

			UserProfileEntity entity = new UserProfileEntity();
			entity.FromUserInfoEntity(userInfo);
			return entity;
		}

		public static UserProfileEntity ToEntity(DataRow row)
		{
			if (row == null)
			{
				return null;
			}

			UserProfileEntity entity = new UserProfileEntity();
			entity.FromDataRow(row);
			return entity;
		}

		/// <summary>
		/// Fills this instance in place; a null row leaves every property as it was.
		/// </summary>
		public void FromDataRow(DataRow row)
		{
			if (row == null)
			{
				return;
			}

			// Without an ID column, the UserID column value becomes UserID and ID gets a fresh
			// Guid. new Guid throws if that value is empty or not a Guid.
			if (!row.Table.Columns.Contains("ID"))
			{
				this.UserID = new Guid(row.TryGetString("UserID"));
				this.ID = Guid.NewGuid();
				return;
			}

			// An empty column value becomes null, while non-empty text that is not a Guid makes
			// new Guid throw.
			String strID = row.TryGetString("ID");
			Guid? id = (string.IsNullOrEmpty(strID)) ? (Guid?)null : new Guid(strID);

			String strUserID = row.TryGetString("UserID");
			Guid? userID = (string.IsNullOrEmpty(strUserID)) ? (Guid?)null : new Guid(strUserID);

			// This reads the same "UserID" column as strUserID, so userFKID and userID hold the
			// same value.
			String strUserFKID = row.TryGetString("UserID");
			Guid? userFKID = (string.IsNullOrEmpty(strUserFKID)) ? (Guid?)null : new Guid(strUserFKID);

			// With no UserID value, the method stops, and ID and UserID keep whatever they held
			// before the call.
			if (!userFKID.HasValue)
			{
				return;
			}

			// A row ID replaces the constructor's Guid only when the column has a value.
			if (id.HasValue)
			{
				this.ID = id.Value;
			}

			if (!userID.HasValue)
			{
				this.UserID = userFKID.Value;
				this.ID = Guid.NewGuid();
			}
			else
			{
				// Profile columns are copied only on this path. "Title" feeds JobTitle and
				// "country" feeds CountryCode.
				this.UserID = userID.Value;
				this.FirstName = row.TryGetString("FirstName");
				this.LastName = row.TryGetString("LastName");
				this.CompanyName = row.TryGetString("CompanyName");
				this.Phone = row.TryGetString("Phone");
				this.Fax = row.TryGetString("Fax");
				this.Workphone = row.TryGetStringIfDBNull("WorkPhone");
				this.JobTitle = row.TryGetStringIfDBNull("Title");
				this.Department = row.TryGetStringIfDBNull("Department");
				this.CellPhone = row.TryGetStringIfDBNull("CellPhone");
				this.State = row.TryGetString("State");
				this.Address = row.TryGetString("Address");
				this.CountryCode = row.TryGetString("country");
				this.CountryName = row.TryGetString("CountryName");
				this.GravatarEmail = row.TryGetString("GravatarEmail");
				// A missing or null SignupDate leaves CreationDate at DateTime.MinValue through
				// GetValueOrDefault.
				this.CreationDate = row.TryGetDateTime("SignupDate").GetValueOrDefault();
				this.SubscribeToNewsletter = row.TryGetBool("newsletters", false);
				this.Culture = row.TryGetStringIfDBNull("Culture");

				// GravatarUrl is not read from the row; it is reset to empty each time this branch
				// runs.
				this.GravatarUrl = string.Empty;
			}
		}

		/// <summary>
		/// Only the link is set: UserID takes the role's ID and the profile gets a new ID. Names
		/// and contact fields keep their current values.
		/// </summary>
		public void FromRoleInfoEntity(RoleInfoEntity roleInfo)
		{
			if (roleInfo == null)
			{
				return;
			}

			this.UserID = roleInfo.ID;
			this.ID = Guid.NewGuid();
		}

		/// <summary>
		/// Works the same way as FromRoleInfoEntity, taking UserID from the user info's ID and
		/// giving the profile a fresh ID.
		/// </summary>
		public void FromUserInfoEntity(UserInfoEntity userInfo)
		{
			if (userInfo == null)
			{
				return;
			}

			this.UserID = userInfo.ID;
			this.ID = Guid.NewGuid();
		}
	}
}
