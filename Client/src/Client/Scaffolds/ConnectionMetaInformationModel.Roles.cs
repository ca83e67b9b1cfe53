using System.Collections.Generic;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// The entry's server roles as the information page lists them, and its vendor link.
	/// </summary>
	public partial class ConnectionMetaInformationModel
	{
		private static readonly ServerFeatureRole[] ServerTypeRoles = { ServerFeatureRole.all, ServerFeatureRole.standalone, ServerFeatureRole.farm, ServerFeatureRole.hosted };

		private ServerRole[] _allServerRoles;

		/// <summary>
		/// The rows of the roles table: the Types header and the entry's server types, the Roles header and its other
		/// roles, then, when it has any, the Custom header and its custom roles; each list sorted by text.
		/// </summary>
		[Export("allServerRoles")]
		public ServerRole[] AllServerRoles => _allServerRoles ??= CreateServerRoles();

		/// <summary>Stores the roles chosen in the roles dialog and lists them again.</summary>
		public void SetAllServerRoles(string[] serverFeatureRoles, string[] customServerFeatureRoles)
		{
			WillChangeValue("allServerRoles");
			_connectionMetaInformation.ServerFeatureRoles = serverFeatureRoles ?? new string[0];
			_connectionMetaInformation.CustomServerFeatureRoles = customServerFeatureRoles ?? new string[0];
			_allServerRoles = null;
			DidChangeValue("allServerRoles");
		}

		private ServerRole[] CreateServerRoles()
		{
			var names = _connectionMetaInformation?.ServerFeatureRoles ?? new string[0];
			var roles = names.Select(n => System.Enum.TryParse(n, out ServerFeatureRole r) ? (ServerFeatureRole?)r : null).Where(r => r.HasValue).Select(r => r.Value).Distinct().ToList();
			var custom = (_connectionMetaInformation?.CustomServerFeatureRoles ?? new string[0]).Distinct().Select(c => new ServerRole(c, true)).OrderBy(r => r.Text).ToList();

			var rows = new List<ServerRole> { new ServerRole(Daldevel.RemoteDesktopManager.Properties.UIResources.gbTypes) };
			rows.AddRange(roles.Where(ServerTypeRoles.Contains).Select(r => new ServerRole(r, true)).OrderBy(r => r.Text));
			rows.Add(new ServerRole(Daldevel.RemoteDesktopManager.Properties.UIResources.gbRoles));
			rows.AddRange(roles.Where(r => !ServerTypeRoles.Contains(r)).Select(r => new ServerRole(r, true)).OrderBy(r => r.Text));
			if (custom.Count > 0)
			{
				rows.Add(new ServerRole(Daldevel.RemoteDesktopManager.Properties.UIResources.gbCustom));
				rows.AddRange(custom);
			}

			return rows.ToArray();
		}

		/// <summary>The entries a vendor link may point to: the contacts of the current engine.</summary>
		public ConnectionModel[] VendorLinks => EngineCurrencyManager.CurrentUIEngine.Contacts.Select(c => new ConnectionModel(c)).ToArray();

		/// <summary>The contact the entry's vendor link (VendorLinkID) points to, or null; setting it links another.</summary>
		[Export("vendorLink")]
		public ConnectionModel VendorLink
		{
			get => VendorLinks.FirstOrDefault(c => c.ID == _connectionMetaInformation?.VendorLinkID);
			set
			{
				WillChangeValue("vendorLink");
				_connectionMetaInformation.VendorLinkID = value?.ID ?? string.Empty;
				DidChangeValue("vendorLink");
				OnPropertyChanged("VendorLink");
			}
		}
	}
}
