/*
 * Holds the permission settings of a data source: allow and can flags plus deny lists stored as
 * string arrays. It is serialized with Newtonsoft.Json. The three offline flags carry JsonIgnore
 * and are never written, and the ShouldSerialize methods leave out empty deny lists and custom
 * roles.
 */
using System.ComponentModel;
using Daldevel;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
	[AngularModelGenerator]
	public class BaseCustomSecurity
	{
		/// <summary>
		/// Arrays start empty rather than null, so callers can iterate them without null checks.
		/// </summary>
		public BaseCustomSecurity()
		{
			DenyEdit = Daldevel.Utils.ArrayUtils.Empty;
			DenyDelete = Daldevel.Utils.ArrayUtils.Empty;
			DenyAdd = Daldevel.Utils.ArrayUtils.Empty;
			DenyReveal = Daldevel.Utils.ArrayUtils.Empty;
			CustomRoles = Daldevel.Utils.ArrayUtils.Empty;
			UserSettingsValue = string.Empty;
			SubDataSource = string.Empty;

			AllowDragAndDrop = true;
			AllowOfflineCaching = true;
			AllowOfflineMode = true;
			CanExport = true;
			CanImport = true;
			CanViewDetails = true;
			CanViewInformations = true;
			CanSaveRecordings = false;
			CanMove = true;
		}

		[DefaultValue(true)]
		public bool AllowDragAndDrop { get; set; }

		[DefaultValue(true)]
		[JsonIgnore]
		public bool AllowOfflineCaching { get; set; }

		[DefaultValue(false)]
		[JsonIgnore]
		public bool AllowOfflineEdit { get; set; }

		[DefaultValue(true)]
		[JsonIgnore]
		public bool AllowOfflineMode { get; set; }

		[DefaultValue(true)]
		public bool CanExport { get; set; }

		[DefaultValue(true)]
		public bool CanImport { get; set; }

		[DefaultValue(true)]
		public bool CanMove { get; set; }

		[DefaultValue(false)]
		public bool CanSaveRecordings { get; set; }

		[DefaultValue(true)]
		public bool CanViewDetails { get; set; }

		/// <summary>
		/// DefaultValue only describes a value. The constructor does not set this flag, so a new
		/// instance holds false until Grant or deserialization changes it.
		/// </summary>
		[DefaultValue(true)]
		public bool CanViewGlobalLogs { get; set; }

		[DefaultValue(true)]
		public bool CanViewInformations { get; set; }

		public string[] CustomRoles { get; set; }

		public string[] DenyAdd { get; set; }

		[DefaultValue(false)]
		public bool DenyAddInRoot { get; set; }

		public string[] DenyDelete { get; set; }

		public string[] DenyEdit { get; set; }

		public string[] DenyReveal { get; set; }

		[DefaultValue(false)]
		public bool IntegratedSecurity { get; set; }

		// Read and written by the macOS editors (Client.Scaffolds models).
		[DefaultValue(false)]
		public bool AllowWorkspaceOfflineMode { get; set; }

		[DefaultValue(false)]
		public bool CanUseEmergencyLogin { get; set; }

		[DefaultValue(false)]
		public bool IpRestricted { get; set; }

		[DefaultValue("")]
		public string SubDataSource { get; set; }

		[DefaultValue("")]
		public string UserSettingsValue { get; set; }

        
		/// <summary>
		/// Newtonsoft calls ShouldSerializeX by naming convention. A null or empty array is omitted
		/// from the JSON.
		/// </summary>
		public bool ShouldSerializeCustomRoles()
		{
			return !Daldevel.Utils.ArrayUtils.IsNullOrEmpty(CustomRoles);
		}

		public bool ShouldSerializeDenyAdd()
		{
			return !Daldevel.Utils.ArrayUtils.IsNullOrEmpty(DenyAdd);
		}

		public bool ShouldSerializeDenyDelete()
		{
			return !Daldevel.Utils.ArrayUtils.IsNullOrEmpty(DenyDelete);
		}

		public bool ShouldSerializeDenyEdit()
		{
			return !Daldevel.Utils.ArrayUtils.IsNullOrEmpty(DenyEdit);
		}

		public bool ShouldSerializeDenyReveal()
		{
			return !Daldevel.Utils.ArrayUtils.IsNullOrEmpty(DenyReveal);
		}

        /// <summary>
        /// Sets seven flags to the same value. AllowOfflineCaching, AllowOfflineEdit, CanMove,
        /// CanSaveRecordings and the deny lists are left unchanged.
        /// </summary>
        protected void Grant(bool grantAccess)
        {
            AllowOfflineMode = grantAccess;
            CanExport = grantAccess;
            CanImport = grantAccess;
            CanViewDetails = grantAccess;
            CanViewInformations = grantAccess;
            AllowDragAndDrop = grantAccess;
            CanViewGlobalLogs = grantAccess;
        }
	}

    /// <summary>
    /// Adds no members and keeps every default of the base constructor.
    /// </summary>
    public class SubDataSourceCustomSecurity : BaseCustomSecurity
    {
        public SubDataSourceCustomSecurity()
        {
            
        }
    }
}
