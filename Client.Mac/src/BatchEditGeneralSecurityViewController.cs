/*
 * Drives a batch-edit pane for security settings through Cocoa key-value coding. It exports three
 * override flags and two read-only display strings, and each change is wrapped in
 * WillChangeValue/DidChangeValue so bound controls refresh. On AwakeFromNib, the acSecurity array
 * controller is refilled with label/tooltip dictionaries for security groups inherited by the
 * edited connection, and the controller starts observing its own password-complexity keys.
 * ObserveValue recomputes the cached display strings when those keys change. Release removes the
 * observers once the base release succeeds.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchEditGeneralSecurityViewController")]
	public class BatchEditGeneralSecurityViewController : BaseBatchEditGeneralViewController
	{
		#region Members

		/// <summary>
		/// Cached display text for the inherited password template. Null means it has not been
		/// computed yet, and the getter fills it on first read.
		/// </summary>
		private string _InheritedPasswordTemplateValue;
		/// <summary>
		/// Cached display text for the password complexity usage, filled lazily by the same rule as
		/// the template text.
		/// </summary>
		private string _InheritedPasswordUsageValue;
		private bool _OverrideGeneral;
		private bool _OverridePermission;
		private bool _OverrideTemplates;

		#region Outlets

		[Outlet]
		private NSArrayController acSecurity { get; set; }

		#endregion

		#region Bindings

		/// <summary>
		/// Exported under the key overrideGeneral. The setter raises change notifications so
		/// bindings on that key update; the other two flags follow the same pattern.
		/// </summary>
		[Export("overrideGeneral")]
		public bool OverrideGeneral
		{
			get
			{
				return _OverrideGeneral;
			}
			set
			{
				WillChangeValue("overrideGeneral");
				_OverrideGeneral = value;
				DidChangeValue("overrideGeneral");
			}
		}

		[Export("overridePermission")]
		public bool OverridePermission
		{
			get
			{
				return _OverridePermission;
			}
			set
			{
				WillChangeValue("overridePermission");
				_OverridePermission = value;
				DidChangeValue("overridePermission");
			}
		}

		[Export("overrideTemplates")]
		public bool OverrideTemplates
		{
			get
			{
				return _OverrideTemplates;
			}
			set
			{
				WillChangeValue("overrideTemplates");
				_OverrideTemplates = value;
				DidChangeValue("overrideTemplates");
			}
		}

		#endregion

		#region ValueProviders

		/// <summary>
		/// Computed on first read from the override's PasswordComplexityId. The cache method first
		/// stores an empty string, so the lookup normally runs once, and ObserveValue recomputes it
		/// afterwards.
		/// </summary>
		[Export("inheritedPasswordTemplateValue")]
		private string InheritedPasswordTemplateValue
		{
			get
			{
				if (_InheritedPasswordTemplateValue == null)
				{
					CacheInheritedPasswordTemplateValue(ConnectionOverride.Security.PasswordComplexityId);
				}

				return _InheritedPasswordTemplateValue;
			}
		}

		/// <summary>
		/// Credential mode passed to the complexity resolver. It is fixed to Password.
		/// </summary>
		private CredentialInheritedMode InheritedPasswordTemplateValueCredentialMode
		{
			get
			{
				return CredentialInheritedMode.Password;
			}
		}

		/// <summary>
		/// Filled lazily from the usage override on the security connection, in the same way as the
		/// template text.
		/// </summary>
		[Export("inheritedPasswordUsageValue")]
		private string InheritedPasswordUsageValue
		{
			get
			{
				if (_InheritedPasswordUsageValue == null)
				{
					CacheInheritedPasswordUsageValue(ConnectionOverride.Security.SecurityConnection.PasswordComplexityUsageOverride);
				}

				return _InheritedPasswordUsageValue;
			}
		}

		private CredentialInheritedMode InheritedPasswordUsageValueCredentialMode
		{
			get
			{
				return CredentialInheritedMode.Password;
			}
		}

		#endregion

		#endregion

		#region Constructors

		public BatchEditGeneralSecurityViewController(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public BatchEditGeneralSecurityViewController(NSCoder coder) : base(coder)
		{
		}
		/// <summary>
		/// Loads the nib named after this class from the main bundle.
		/// </summary>
		public BatchEditGeneralSecurityViewController() : base("BatchEditGeneralSecurityViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Getter/Setter

		/// <summary>
		/// Hides the base View with a cast. This fails if the loaded view is not a
		/// BatchEditGeneralSecurityView.
		/// </summary>
		public new BatchEditGeneralSecurityView View
		{
			get
			{
				return (BatchEditGeneralSecurityView)base.View;
			}
		}

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Removes every row the array controller already holds before repopulating. A null
			// arrangement counts as zero rows, so the removed range is (0, 0).
			var arrangedObjects = acSecurity.ArrangedObjects();
			var securityRowCount = arrangedObjects == null ? 0 : arrangedObjects.Length;
			acSecurity.Remove(NSIndexSet.FromNSRange(new NSRange(0, securityRowCount)));
			// Each dictionary carries the label and tooltip keys built by
			// GetInheritedSecurityGroups.
			foreach (NSDictionary dictionary in GetInheritedSecurityGroups(ConnectionOverride.Connection))
			{
				acSecurity.AddObject(dictionary);
			}

			// Observes the controller's own keys with the New option, so edits to the complexity
			// overrides refresh the cached strings in ObserveValue. Release removes these
			// observers.
			AddObserver(this, "passwordComplexityIdOverride", NSKeyValueObservingOptions.New, IntPtr.Zero);
			AddObserver(this, "passwordComplexityUsageOverride", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			// Only self-observations of the two complexity keys are handled here. Anything else
			// goes to the base so other observations still work.
			if (((string)keyPath == "passwordComplexityIdOverride") && (observed == this))
			{
				CacheInheritedPasswordTemplateValue(ConnectionOverride.Security.PasswordComplexityId);
			}
			else if (((string)keyPath == "passwordComplexityUsageOverride") && (observed == this))
			{
				CacheInheritedPasswordUsageValue(ConnectionOverride.Security.SecurityConnection.PasswordComplexityUsageOverride);
			}
			else
			{
				base.ObserveValue(keyPath, observed, change, context);
			}
		}

		public override bool Release()
		{
			// If the base refuses to release, the observers stay registered and false is returned.
			if (!base.Release())
			{
				return false;
			}

			RemoveObserver(this, "passwordComplexityIdOverride");
			RemoveObserver(this, "passwordComplexityUsageOverride");
			return true;
		}

		/// <summary>
		/// Builds one dictionary per inherited group connection whose security group is non-empty
		/// and flagged as inherited, in the order GetInheritedGroups returns them. The label is the
		/// group name looked up among all group infos, and the tooltip is the group connection's
		/// ToString(). A null connection returns null.
		/// </summary>
		private static NSDictionary[] GetInheritedSecurityGroups(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			var groups = GroupInfoManager.GetAllGroupInfos();
			var groupConnections = GroupConnectionTypeManager.GetInheritedGroups(connection, true);
			var securityGroups = new List<NSDictionary>();

			foreach (var con in groupConnections)
			{
				var securityGroup = con.SecurityGroup;
				if (securityGroup != Guid.Empty)
				{
					if (con.SecurityGroupInherited)
					{
						securityGroups.Add(NSDictionary.FromObjectsAndKeys(
							new NSObject[] { new NSString(SecurityManager.GetSecurityGroupName(securityGroup, groups)), new NSString(con.ToString()) },
							new NSObject[] { new NSString("label"), new NSString("tooltip") }));
					}
				}
			}

			return securityGroups.ToArray();
		}

		/// <summary>
		/// Resets the text to empty, then handles three cases. "(Inherited)" resolves the effective
		/// complexity for the connection. An empty id means the data source's default password
		/// template, matched by ID. Null or any other id leaves the text empty; for example, id ""
		/// with no matching template stays "".
		/// </summary>
		private void CacheInheritedPasswordTemplateValue(string passwordComplexityId)
		{
			SetInheritedPasswordTemplateValue(string.Empty);

			if (passwordComplexityId != null)
			{
				if (passwordComplexityId == "(Inherited)")
				{
					var complexity = PasswordComplexityManager.ResolvePasswordComplexity(ConnectionOverride.Connection, PasswordComplexityManager.GetPasswordComplexity(passwordComplexityId), InheritedPasswordTemplateValueCredentialMode, false);
					CacheInheritedPasswordTemplateValue(complexity);
				}
				else if (passwordComplexityId.Length == 0) // Default password template
				{
					var defaultTemplate = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(pc => pc.ID == ConnectionManager.DataSourceSettings.DefaultPasswordTemplate);
					if (defaultTemplate != null)
					{
						CacheInheritedPasswordTemplateValue(defaultTemplate.ToComplexity());
					}
				}
			}
		}

		/// <summary>
		/// Maps a complexity name to display text. Null, blank and "None" give lblNone. "Custom"
		/// and "(Inherited)" give their localized labels. Any other name is shown unchanged.
		/// </summary>
		private void CacheInheritedPasswordTemplateValue(PasswordComplexity complexity)
		{
			if (complexity == null || string.IsNullOrWhiteSpace(complexity.Name))
			{
				WillChangeValue("inheritedPasswordTemplateValue");
				_InheritedPasswordTemplateValue = UIResources.lblNone;
				DidChangeValue("inheritedPasswordTemplateValue");
				return;
			}

			switch (complexity.Name)
			{
				case "None":
					{
						WillChangeValue("inheritedPasswordTemplateValue");
						_InheritedPasswordTemplateValue = UIResources.lblNone;
						DidChangeValue("inheritedPasswordTemplateValue");
						break;
					}

				case "Custom":
					{
						WillChangeValue("inheritedPasswordTemplateValue");
						_InheritedPasswordTemplateValue = UIResources.lblCustom;
						DidChangeValue("inheritedPasswordTemplateValue");
						break;
					}

				case "(Inherited)":
					{
						WillChangeValue("inheritedPasswordTemplateValue");
						_InheritedPasswordTemplateValue = UIResources.lblInherited;
						DidChangeValue("inheritedPasswordTemplateValue");
						break;
					}

				default:
					{
						WillChangeValue("inheritedPasswordTemplateValue");
						_InheritedPasswordTemplateValue = complexity.Name;
						DidChangeValue("inheritedPasswordTemplateValue");
						break;
					}
			}
		}

		/// <summary>
		/// Empties the text first. Default shows the data source's usage setting, Inherited shows
		/// the usage resolved for the connection, and any other value leaves the text empty.
		/// </summary>
		private void CacheInheritedPasswordUsageValue(PasswordComplexityUsage usageOverride)
		{
			CacheInheritedPasswordUsageValue(string.Empty);

			switch (usageOverride)
			{
				case PasswordComplexityUsage.Default:
					{
						CacheInheritedPasswordUsageValue(LocalizationManager.GetEnumText(ConnectionManager.DataSourceSettings.PasswordComplexityUsage));
						break;
					}

				case PasswordComplexityUsage.Inherited:
					{
						CacheInheritedPasswordUsageValue(LocalizationManager.GetEnumText(PasswordComplexityManager.ResolveInheritedUsage(ConnectionOverride.Connection, InheritedPasswordUsageValueCredentialMode)));
						break;
					}

				default:
					break;
			}
		}

		private void SetInheritedPasswordTemplateValue(string value)
		{
			WillChangeValue("inheritedPasswordTemplateValue");
			_InheritedPasswordTemplateValue = value;
			DidChangeValue("inheritedPasswordTemplateValue");
		}

		/// <summary>
		/// String overload called by the enum overload. It raises change notifications so bound
		/// labels update.
		/// </summary>
		private void CacheInheritedPasswordUsageValue(string value)
		{
			WillChangeValue("inheritedPasswordUsageValue");
			_InheritedPasswordUsageValue = value;
			DidChangeValue("inheritedPasswordUsageValue");
		}

        /// <summary>
        /// Disposes the acSecurity outlet and clears the reference, so repeated calls do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acSecurity != null)
            {
                acSecurity.Dispose();
                acSecurity = null;
            }
        }

		#endregion
	}
}
