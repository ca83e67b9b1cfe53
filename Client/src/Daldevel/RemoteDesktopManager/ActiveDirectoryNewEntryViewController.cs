/*
 * Builds a form for a new directory user or group and exposes the entered values through read-only
 * properties. An entryType of "user" selects the user form, and any other value selects the group
 * form. The group form copies the group name into the sAM field and binds two pop-ups to the group
 * type and scope enums through key-value coding. The user form copies the UPN prefix into the
 * second sAM field and binds the password field to Password. It also reads the Partitions
 * container to fill the UPN domain menu and the NetBIOS domain part.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Daldevel.NetworkManagement.LDAP;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class ActiveDirectoryNewEntryViewController : Client.BaseViewController
    {
		private readonly string entryType;
		private readonly LDAPConnection ldapConnection;
		private NSArray availableGroupScopes;
		private NSArray availableGroupTypes;
		/// <summary>
		/// Backing store for GroupScope. The pop-up binding writes it through the exported
		/// groupScope setter.
		/// </summary>
		private ActiveDirectoryGroupScope groupScopeValue;
		private ActiveDirectoryGroupType groupTypeValue;
		private UITextFieldCell nameField;
		private string password;
		private UIPasswordViewCell passwordViewCell;
		private UITextFieldCell samField;
		private UITextFieldCell samField2;
		private UIPopUpButtonCell UPNdomain;
		private UITextFieldCell UPNfield;

		public ActiveDirectoryNewEntryViewController(string entryType, LDAPConnection ldapConnection)
        {
			this.entryType = entryType;
			this.ldapConnection = ldapConnection;
        }

		/// <summary>
		/// Change notifications use the exported key groupScope, the same key path the scope
		/// pop-up's selectedObject is bound to.
		/// </summary>
		public ActiveDirectoryGroupScope GroupScope
		{
			get => groupScopeValue;
			set
			{
				WillChangeValue("groupScope");
				groupScopeValue = value;
				DidChangeValue("groupScope");
			}
		}

		public ActiveDirectoryGroupType GroupType
		{
			get => groupTypeValue;
			set
			{
				WillChangeValue("groupType");
				groupTypeValue = value;
				DidChangeValue("groupType");
			}
		}

		/// <summary>
		/// Each text accessor uses null-conditionals, so it yields null before LoadView runs or
		/// when its field is not on the chosen form, such as UPN on the group form.
		/// </summary>
		public string Name => nameField?.NativeTextField?.StringValue;

		/// <summary>
		/// Exported so the password text field's value binding can read and write it through
		/// key-value coding, with change notifications under the same key.
		/// </summary>
		[Export("password")]
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				WillChangeValue("password");
				password = value;
				DidChangeValue("password");
			}
		}

		public string SAM => samField?.NativeTextField?.StringValue;

		public string SAMPart2 => samField2?.NativeTextField?.StringValue;

		public string SelectedDomain => UPNdomain?.NativeButton?.SelectedItem?.Title;

		public string UPN => UPNfield?.NativeTextField?.StringValue;

		/// <summary>
		/// Created once and cached, so the content and contentValues bindings see the same array
		/// instance on every read.
		/// </summary>
		[Export("availableGroupScopes")]
		private NSArray AvailableGroupScopes
		{
			get
			{
				if (availableGroupScopes == null)
				{
					availableGroupScopes = UIHelper.GetEnumValues<ActiveDirectoryGroupScope>();
				}

				return availableGroupScopes;
			}
		}

		[Export("availableGroupTypes")]
		private NSArray AvailableGroupTypes
		{
			get
			{
				if (availableGroupTypes == null)
				{
					availableGroupTypes = UIHelper.GetEnumValues<ActiveDirectoryGroupType>();
				}

				return availableGroupTypes;
			}
		}

		/// <summary>
		/// Setter-only bridge for the pop-up's selectedObject binding. A null model or an integer
		/// outside the enum falls back to the enum's zero value.
		/// </summary>
		[Export("groupScope")]
		private EnumValueModel GroupScopeValue
		{
			set
			{
				if (value == null || !Enum.IsDefined(typeof(ActiveDirectoryGroupScope), value.Value))
				{
					GroupScope = default(ActiveDirectoryGroupScope);
				}
				else
				{
					GroupScope = (ActiveDirectoryGroupScope)value.Value;
				}
			}
		}

		/// <summary>
		/// A null model or an undefined integer falls back to Security here, unlike
		/// GroupScopeValue, which falls back to the zero value.
		/// </summary>
		[Export("groupType")]
		private EnumValueModel GroupTypeValue
		{
			set
			{
				if (value == null || !Enum.IsDefined(typeof(ActiveDirectoryGroupType), value.Value))
				{
					GroupType = ActiveDirectoryGroupType.Security;
				}
				else
				{
					GroupType = (ActiveDirectoryGroupType)value.Value;
				}
			}
		}

		public override void LoadView()
		{
			View = new BaseView();

			// Exact, case-sensitive comparison: "User" or null builds the group form.
			if (entryType == "user")
			{
				LoadNewUserView();
			}
			else
			{
				LoadNewGroupView();
			}
		}

		/// <summary>
		/// Keeps the text after the first '=' in each comma-separated component and joins the
		/// pieces with dots. "DC=corp,DC=example,DC=com" becomes "corp.example.com". A component
		/// without '=' gives IndexOf -1, and adding 1 keeps it whole.
		/// </summary>
		string ConvertToCanonicalName(string dn)
        {
			string[] comps = dn.Split(',');
			string[] newcomps = new string[comps.Length];
			for (int i = 0; i < comps.Length; i++)
				newcomps[i] = comps[i].Substring(comps[i].IndexOf('=') + 1);
			return String.Join(".", newcomps);
		}

		void LoadNewGroupView()
		{
			var headerView = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false };
			headerView.Title = UIResources.lblNewGroup;
			headerView.Image = ImageResources.ContactCustomerLarge;
			headerView.EmbedUnder(View);

			UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
			UIBox mainBox = grid.CreateBox();

			nameField = new UITextFieldCell();
			// Every change to the group name overwrites the sAM field, so a hand edit there is
			// lost on the next name keystroke.
			EventSubscriptionHandler.RegisterEventHandler((sender, args) => { OnGroupNameChanged(sender, args); }, 
				eventHandler => { nameField.NativeTextField.Changed += eventHandler; },
				eventHandler => { nameField.NativeTextField.Changed -= eventHandler; });
			mainBox.CreateStandardRow(new UILabelCell(UIResources.lblGroupName, 150, true), nameField);

			samField = new UITextFieldCell();
			mainBox.CreateStandardRow(new UILabelCell(UIResources.lblSamAccountName, 150, true), samField);

			var groupType = new UIPopUpButtonCell();
			// content supplies the enum models, contentValues their display text, and
			// selectedObject routes the choice into the exported groupType key.
			groupType.NativeButton.Bind("content", this, "self.availableGroupTypes", null);
			groupType.NativeButton.Bind("contentValues", this, "self.availableGroupTypes.text", null);
			groupType.NativeButton.Bind("selectedObject", this, "self.groupType", null);
			mainBox.CreateStandardRow(new UISpaceCell(150), groupType);

			var groupScope = new UIPopUpButtonCell();
			groupScope.NativeButton.Bind("content", this, "self.availableGroupScopes", null);
			groupScope.NativeButton.Bind("contentValues", this, "self.availableGroupScopes.text", null);
			groupScope.NativeButton.Bind("selectedObject", this, "self.groupScope", null);
			mainBox.CreateStandardRow(new UISpaceCell(150), groupScope);

			var preferredSize = grid.GetMinimumSize();
			preferredSize.Height += 75;
			if (preferredSize.Width < 600)
			{
				preferredSize.Width = 600;
			}

			View.PreferredSize = preferredSize;
			grid.EmbedUnder(View, headerView, null);
		}

		void LoadNewUserView()
        {
			var headerView = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false };
			headerView.Title = UIResources.lblNewUser;
			headerView.Image = ImageResources.ContactCustomerLarge;
			headerView.EmbedUnder(View);

			UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
			UIBox mainBox = grid.CreateBox();

			nameField = new UITextFieldCell();
			mainBox.CreateStandardRow(new UILabelCell(UIResources.lblFullName, 150, true), nameField);

			UPNfield = new UITextFieldCell(200);
			EventSubscriptionHandler.RegisterEventHandler((sender, args) => { OnUPNChanged(sender, args); },
				eventHandler => { UPNfield.NativeTextField.Changed += eventHandler; },
				eventHandler => { UPNfield.NativeTextField.Changed -= eventHandler; });

			UPNdomain = new UIPopUpButtonCell(200);
			var atField = new UILabelCell("@", 15);
			atField.NativeLabel.Alignment = NSTextAlignment.Center;
			mainBox.CreateStandardRow(new UILabelCell(UIResources.lblUPNLogonName, 150, true), UPNfield, atField, UPNdomain);

			samField = new UITextFieldCell(200);
			samField2 = new UITextFieldCell(200);
			var bkslField = new UILabelCell("\\", 15);
			bkslField.NativeLabel.Alignment = NSTextAlignment.Center;
			mainBox.CreateStandardRow(new UILabelCell(UIResources.lblSamAccountName, 150, true), samField, bkslField, samField2);

			passwordViewCell = new UIPasswordViewCell();
			passwordViewCell.NativePasswordView.ShowToggleButton = true;
			passwordViewCell.NativePasswordView.TextField.Bind("value", this, "self.password", null);
			mainBox.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 150, true), passwordViewCell);

			// A presence test on objectClass matches every entry under the Partitions container.
			LDAPFilter objectFilter = new LDAPFilter
			{
				FilterType = LDAPFilterType.LDAP_FILTER_TYPE_PRESENCE,
				AttributeName = "objectClass"
			};

			// The default naming context in dotted form is the value a domain entry's dnsRoot is
			// compared with below.
			string adDomainName = ConvertToCanonicalName(ldapConnection.DefaultNamingContext);
			string configurationPath = "CN=Partitions," + ldapConnection.ConfigurationNamingContext;
			LDAPSearchResults results = ldapConnection.Search(configurationPath, LDAPScope.LDAP_SCOPE_SUBTREE
				, objectFilter, null, 100, new string[] { "uPNSuffixes", "nETBIOSName", "dnsRoot" });

			foreach (LDAPEntry entry in results.Entries)
			{
				// Entries with a non-empty nETBIOSName are handled as domains. The rest contribute
				// only their uPNSuffixes values to the domain menu.
				Asn1OctetString nETBIOSName = entry.Properties["nETBIOSName"][0];
				if (nETBIOSName.StringValue != "")
				{
					// This is a property of the AD domain
					Asn1OctetString dnsRoot = entry.Properties["dnsRoot"][0];
					// Only the entry whose dnsRoot equals the current domain, for example
					// "corp.example.com", fills the first sAM field with its NetBIOS name. Other
					// domains still add their dnsRoot to the UPN menu.
					if (dnsRoot.StringValue == adDomainName)
					{
						samField.NativeTextField.StringValue = nETBIOSName.StringValue;                        
					}
					if (dnsRoot.StringValue != "")
					{
						UPNdomain.NativeButton.Menu.AddItem(new NSMenuItem(dnsRoot.StringValue));
					}
				}
				else
				{
					LDAPPropertyValueCollection values = entry.Properties["uPNSuffixes"];
					foreach (Asn1OctetString value in values)
					{
						UPNdomain.NativeButton.Menu.AddItem(new NSMenuItem(value.StringValue));
					}
				}
			}

			var preferredSize = grid.GetMinimumSize();
			preferredSize.Height += 75;
			if (preferredSize.Width < 600)
			{
				preferredSize.Width = 600;
			}

			View.PreferredSize = preferredSize;
			grid.EmbedUnder(View, headerView, null);
		}

		void OnGroupNameChanged(object sender, EventArgs e)
        {
			samField.NativeTextField.StringValue = nameField.NativeTextField.StringValue;
		}

		/// <summary>
		/// Mirrors the UPN prefix into the account part after the backslash. Like the group-name
		/// copy, it overwrites manual edits.
		/// </summary>
		void OnUPNChanged(object sender, EventArgs e)
        {
			samField2.NativeTextField.StringValue = UPNfield.NativeTextField.StringValue;
		}

		/// <summary>
		/// True when the model's integer equals the current GroupScope cast to int.
		/// </summary>
		bool IsCurrentGroupScope(EnumValueModel val)
		{
			return val.Value == (int)GroupScope;
		}

		bool IsCurrentGroupType(EnumValueModel val)
		{
			return val.Value == (int)GroupType;
		}
	}
}
