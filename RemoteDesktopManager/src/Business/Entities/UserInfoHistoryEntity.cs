/*
 * Holds one recorded change to a user: its kind, who made it, when, and the Data text stored with
 * it. HistoryTypeDescription turns the HistoryType text into a localized label for display.
 * MetaData parses Data as XML into a UserMetaData the first time it is read.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class UserInfoHistoryEntity
	{
		/// <summary>
		/// String fields start empty so that HistoryTypeDescription can call ToLower on a new
		/// instance; it throws only if HistoryType is later set to null.
		/// </summary>
		public UserInfoHistoryEntity()
		{
			Data = string.Empty;
			HistoryType = string.Empty;
			ModifiedLoggedUserName = string.Empty;
			ModifiedUserName = string.Empty;
		}

		[DefaultValue("")]
		public string Data { get; set; }

		[DefaultValue(false)]
		public bool EventProcessed { get; set; }

		[DefaultValue("")]
		public string HistoryType { get; set; }

		[DefaultValue(0)]
		public int ID { get; set; }

        public DateTime ModifiedDate { get; set; }

		[DefaultValue("")]
		public string ModifiedLoggedUserName { get; set; }

		[DefaultValue("")]
		public string ModifiedUserName { get; set; }

		public Guid UserInfoID { get; set; }

		public string HistoryTypeDescription
		{
			get
			{
				// Matching ignores case; an unknown or empty type gives null. A null HistoryType
				// throws here.
				switch (HistoryType.ToLower())
				{
					case "update":
					    return Daldevel.RemoteDesktopManager.Properties.UIResources.lblUpdate;
                    case "insert":
					    return Daldevel.RemoteDesktopManager.Properties.UIResources.lblInsert;
                    case "delete":
					    return Daldevel.RemoteDesktopManager.Properties.UIResources.lblDelete;
                    case "resurrect":
						return Daldevel.RemoteDesktopManager.Properties.UIResources.lblResurrect;
					default:
						return null;
				}
			}
		}

	    /// <summary>
	    /// Cache for MetaData; it stays null until a non-empty Data has been parsed, and nothing
	    /// clears it afterwards.
	    /// </summary>
	    private UserMetaData metaData;

	    public UserMetaData MetaData
	    {
            get
            {
                // Parsed once and cached; Data changed later is not parsed again.
                if (metaData != null)
                {
                    return metaData;
                }

                // Empty Data gives null and is not cached.
                if (string.IsNullOrEmpty(Data))
                    return null;
                
                metaData = UserMetaData.FromXml(Data);
                
                return metaData;
            }
	    }
    }
}
