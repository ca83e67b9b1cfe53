#pragma warning disable 0169

using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using AppKit;
using Foundation;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Properties;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Info = Daldevel.RemoteDesktopManager.BuildInfo;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsSecurityGroupsViewController")]
	public class AwsSecurityGroupsViewController : Client.BaseViewController
	{
		EmbeddedAwsViewController parent;

		NSIpPermission[] ipPermissions;

		NSSecurityGroup[] securityGroupInfos;

		public AwsSecurityGroupsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsSecurityGroupsViewController (NSCoder coder) : base (coder)
		{
		}

		public AwsSecurityGroupsViewController (EmbeddedAwsViewController parent) : base ("AwsSecurityGroupsViewController", NSBundle.MainBundle)
		{
			this.parent = parent;
		}

		[Outlet]
		AppKit.NSArrayController acPermissions { get; set; }

		[Outlet]
		AppKit.NSArrayController acSecurityGroups { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (acSecurityGroups != null) {
				acSecurityGroups.Dispose ();
				acSecurityGroups = null;
			}

			if (acPermissions != null) {
				acPermissions.Dispose ();
				acPermissions = null;
			}
		}

		public SecurityGroup CurrentSecurityGroup {
			get {
				if (acSecurityGroups.SelectedObjects == null) {
					return null;
				}

				if (acSecurityGroups.SelectedObjects.Length == 0) {
					return null;
				}

				if (!(acSecurityGroups.SelectedObjects[0] is NSSecurityGroup proxy))
					return null;

				return proxy.AwsSecurityGroup;
			}
		}

		public new AwsSecurityGroupsView View {
			get {
				return (AwsSecurityGroupsView)base.View;
			}
		}

		[Export ("ipPermissionsTableView")]
		NSIpPermission[] ipPermissionsTableView {
			get {
				return ipPermissions;
			}
			set {
				WillChangeValue ("ipPermissionsTableView");
				ipPermissions = value;
				DidChangeValue ("ipPermissionsTableView");
			}
		}

		[Export ("securityGroupsTableView")]
		NSSecurityGroup[] securityGroupsTableView {
			get {
				return securityGroupInfos;
			}
			set {
				WillChangeValue ("securityGroupsTableView");
				securityGroupInfos = value;
				DidChangeValue ("securityGroupsTableView");
			}
		}

		public void LoadDataInControls (List<SecurityGroup> securityGroups)
		{
			if (securityGroups == null) {
				ResetControlsStates ();
				return;
			}

			if (securityGroups.Count == 0) {
				ResetControlsStates ();
				this.securityGroupsTableView = new NSSecurityGroup[0];
				return;
			}

			var selectedSecurityGroup = this.CurrentSecurityGroup;
			string currentSecurityGroupName = null;

			if (selectedSecurityGroup != null)
				currentSecurityGroupName = selectedSecurityGroup.GroupId;

			this.securityGroupsTableView = securityGroups.Select (p => new NSSecurityGroup (p)).ToArray ();

			if (securityGroupsTableView != null)
				this.acSecurityGroups.SelectedObjects = securityGroupsTableView.Where (p => p.AwsSecurityGroup.GroupId == currentSecurityGroupName).ToArray ();
		}

		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selectedObjects") {
				SecurityGroupCollectionObserver ();
			} else {
				base.ObserveValue (keyPath, ofObject, change, context);
			}
		}

		public override void ViewDidLoad ()
		{
			this.acSecurityGroups.AddObserver (this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override bool Release ()
		{
			if (!base.Release ())
				return false;

			this.acSecurityGroups.RemoveObserver (this, "selectedObjects", IntPtr.Zero);

			return true;
		}

		private EmbeddedAwsViewController.AwsActionState ComputeActionStates ()
		{
			return new EmbeddedAwsViewController.AwsActionState
			{
				SecurityGroupCanCreate = CurrentSecurityGroup == null
			};
		}

		private void ResetIpPermissionsTableView (SecurityGroup currentSecurityGroup)
		{
			if (currentSecurityGroup == null) {
				ipPermissionsTableView = new NSIpPermission[] { };
				return;
			}

			var hasIpPermissions = currentSecurityGroup.IpPermissions.Count > 0;

			if (!hasIpPermissions)
			{
				ipPermissionsTableView = new NSIpPermission[] { };
				parent.SetControlStatesDeep(this.ComputeActionStates());
				return;
			}

			var ipPermissions = currentSecurityGroup.IpPermissions.Select(p => new NSIpPermission(p));
			ipPermissionsTableView = ipPermissions.ToArray();
			parent.SetControlStatesDeep(this.ComputeActionStates());
		}

		void SecurityGroupCollectionObserver ()
		{
			ResetControlsStates ();
			ResetIpPermissionsTableView (this.CurrentSecurityGroup);
		}

		private void ResetControlsStates ()
		{
			this.parent.SetControlStatesDeep (this.ComputeActionStates ());
		}

		private class NSIpPermission : NSObject
		{
			public NSIpPermission (IpPermission awsIpPermission)
			{
				this.AwsIpPermission = awsIpPermission;
			}

			public IpPermission AwsIpPermission { get; set; }

			[Export ("ipProtocol")]
			string IpProtocol {
				get {
					return AwsIpPermission.IpProtocol;
				}
			}

			[Export ("ipRanges")]
			string IpRanges {
				get {
					if (AwsIpPermission.Ipv4Ranges == null) {
						return string.Empty;
					}

					return string.Join (", ", AwsIpPermission.Ipv4Ranges.Select (p => p.CidrIp).ToArray ());
				}
			}

			[Export ("ports")]
			string Ports {
				get {
					if (AwsIpPermission.FromPort.GetValueOrDefault (-1) != -1) {
						return string.Format ("{0}-{1}", AwsIpPermission.FromPort, AwsIpPermission.ToPort);
					}
					return Properties.UIResources.lblAll;
				}
			}

			[Export ("userIdGroupPairs")]
			string UserIdGroupPairs {
				get {
					return string.Join (", ", AwsIpPermission.UserIdGroupPairs.Select (p => p.GroupId ?? p.UserId).ToArray ());
				}
			}
		}

		private class NSSecurityGroup : NSObject
		{
			public NSSecurityGroup (SecurityGroup awsSecurityGroup)
			{
				this.AwsSecurityGroup = awsSecurityGroup;
			}

			public SecurityGroup AwsSecurityGroup { get; set; }

			[Export ("description")]
			string Description {
				get {
					return AwsSecurityGroup.Description;
				}
			}

			[Export ("groupId")]
			string GroupId {
				get {
					return AwsSecurityGroup.GroupId;
				}
			}

			[Export ("groupName")]
			string GroupName {
				get {
					return AwsSecurityGroup.GroupName;
				}
			}
		}
	}
}
