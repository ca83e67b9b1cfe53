using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class ConnectionModel
	{
		/// <summary>The item of the security group list (InitializeSecurityGroupList) whose tag is the entry's group; setting it stores the item's Guid, or Guid.Empty for none.</summary>
		[Export("securityGroup")]
		public ListItem SecurityGroup
		{
			get
			{
				if (c5319e2d477dd20f7b39e7ca4272da852 == null)
					InitializeSecurityGroupList();
				return (ListItem)c5319e2d477dd20f7b39e7ca4272da852.ListItemCollection.Nodes.FirstOrDefault(IsSecurityGroup);
			}
			set
			{
				WillChangeValue("securityGroup");
				c776a41b8682456bb5342249892ced939.SecurityGroup = value?.Tag is Guid group ? group : Guid.Empty;
				DidChangeValue("securityGroup");
				OnPropertyChanged("SecurityGroup");
			}
		}

		/// <summary>The entry's PinEmbeddedMode as a plain bool: only True reads as true.</summary>
		[Export("pinEmbeddedMode")]
		public bool PinEmbeddedMode
		{
			get => c776a41b8682456bb5342249892ced939.PinEmbeddedMode == DefaultBoolean.True;
			set
			{
				WillChangeValue("pinEmbeddedMode");
				c776a41b8682456bb5342249892ced939.PinEmbeddedMode = value ? DefaultBoolean.True : DefaultBoolean.False;
				DidChangeValue("pinEmbeddedMode");
				OnPropertyChanged("PinEmbeddedMode");
			}
		}
	}
}
