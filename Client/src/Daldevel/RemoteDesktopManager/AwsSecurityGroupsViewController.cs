/*
 * Shows a list of EC2 security groups and the inbound permission rules of whichever group is
 * selected, through Cocoa bindings on two array controllers. LoadDataInControls fetches the
 * groups, replaces the bound groups array and tries to reselect the group that was selected
 * before. The observer set up in ViewDidLoad reacts to each selection change by recomputing the
 * parent's action state and rebuilding the permissions array from the selected group. The private
 * NSObject proxies expose AWS model values as exported string keys so table columns can bind to
 * them by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Amazon.EC2.Model;

using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("AwsSecurityGroupsViewController")]
    public class AwsSecurityGroupsViewController : BaseViewController, IEmbeddedAwsPanel
    {
        /// <summary>
        /// Receives the action state on every selection change; only the constructor taking a
        /// parent sets it.
        /// </summary>
        private readonly EmbeddedAwsViewController _parent;

        private ipPermissionsProxy[] _ipPermissionsTableView;

        private securityGroupsProxy[] _securityGroupsTableView;

        /// <summary>
        /// The setter wraps the assignment in WillChangeValue and DidChangeValue so that bindings
        /// observing this key are told the whole array was replaced; a plain field write would
        /// leave the table showing stale rows.
        /// </summary>
        [Export("ipPermissionsTableView")]
        private ipPermissionsProxy[] ipPermissionsTableView
        {
            get { return _ipPermissionsTableView; }
            set
            {
                WillChangeValue("ipPermissionsTableView");
                _ipPermissionsTableView = value;
                DidChangeValue("ipPermissionsTableView");
            }
        }

        [Export("securityGroupsTableView")]
        private securityGroupsProxy[] securityGroupsTableView
        {
            get { return _securityGroupsTableView; }
            set
            {
                WillChangeValue("securityGroupsTableView");
                _securityGroupsTableView = value;
                DidChangeValue("securityGroupsTableView");
            }
        }

        /// <summary>
        /// Only the first selected object counts; it yields null when nothing is selected or when
        /// that object is not a group proxy.
        /// </summary>
        public SecurityGroup CurrentSecurityGroup
        {
            get
            {
                if (acSecurityGroups.SelectedObjects == null)
                {
                    return null;
                }

                if (acSecurityGroups.SelectedObjects.Length == 0)
                {
                    return null;
                }

                if (!(acSecurityGroups.SelectedObjects [0] is securityGroupsProxy securityGroupsProxy))
                {
                    return null;
                }

                return securityGroupsProxy.AwsSecurityGroup;
            }
        }

        public new AwsSecurityGroupsView View
        {
            get
            {
                return (AwsSecurityGroupsView)base.View;
            }
        }

        public AwsSecurityGroupsViewController(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public AwsSecurityGroupsViewController(NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Loads its view from the AwsSecurityGroupsView interface in the main bundle.
        /// </summary>
        public AwsSecurityGroupsViewController(EmbeddedAwsViewController parent) : base ("AwsSecurityGroupsView", NSBundle.MainBundle)
        {
            _parent = parent;
        }

        public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            // The filter argument is a one-element list holding an empty string.
            var awsItems = AwsManager.GetSecurityGroups(awsApiCallInfo, new List<string> { string.Empty }, out AwsManager.AwsErrorInfo awsErrorInfo);
            // An error object with an empty code is ignored and processing continues with whatever
            // items came back.
            if (awsErrorInfo != null)
            {
                if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
                    return;
                }
            }

            // A null result updates the action state but keeps the rows already shown, unlike the
            // empty case below, which clears them.
            if (awsItems == null)
            {
                SetControlStates();
                return;
            }

            if (awsItems.Count == 0)
            {
                SetControlStates();
                securityGroupsTableView = new securityGroupsProxy[] { };
                return;
            }

            // The selection is read before the table is replaced: replacing the array makes the
            // array controller rebuild its arranged objects, so the previous selection is lost.
            var currentSecurityGroupId = CurrentSecurityGroup?.GroupId;

            // The previous selection is restored by group id; if no new group has that id, the
            // selection ends up empty, which in turn empties the permissions table through the
            // selection observer.
            securityGroupsTableView = awsItems.Select(awsItem => new securityGroupsProxy(awsItem)).ToArray();

            if (securityGroupsTableView != null)
            {
                acSecurityGroups.SelectedObjects = securityGroupsTableView.Where(sg => sg.AwsSecurityGroup.GroupId == currentSecurityGroupId).ToArray();
            }
        }

        public override void ViewDidLoad()
        {
            // Any change of the group selection, including the one made by LoadDataInControls,
            // runs SetControlStates and reloads the permissions for the new CurrentSecurityGroup.
            ObservingHandler.StartObserving(this, "acSecurityGroups.selectionIndexes", NSKeyValueObservingOptions.New, delegate ()
            {
                SetControlStates();
                LoadDataPermissionsInControls(CurrentSecurityGroup);
            });
        }

        /// <summary>
        /// Creating a security group is offered only while no group is selected; selecting any
        /// group turns it off.
        /// </summary>
        private EmbeddedAwsViewController.AwsActionState AwsActionScopeSecurityGroup()
        {
            var awsActionScope = new EmbeddedAwsViewController.AwsActionState();

            SecurityGroup securityGroup = CurrentSecurityGroup;

            if (securityGroup == null)
            {
                awsActionScope.SecurityGroupCanCreate = true;
            }
            else
            {
                awsActionScope.SecurityGroupCanCreate = false;
            }

            return (awsActionScope);
        }

        private void LoadDataPermissionsInControls(SecurityGroup awsItem)
        {
            // With no group selected the rules table is emptied.
            if (awsItem == null)
            {
                ipPermissionsTableView = new ipPermissionsProxy[] { };
                return;
            }

            // Zero rules give an empty array; otherwise one proxy is built per rule, kept in the
            // group's order.
            List<IpPermission> awsPermissions = awsItem.IpPermissions;
            int count = awsPermissions.Count;

            if (count == 0)
            {
                ipPermissionsTableView = new ipPermissionsProxy[] { };
                return;
            }

            ipPermissionsTableView = awsItem.IpPermissions.Select(awsPermission => new ipPermissionsProxy(awsPermission)).ToArray();
        }

        /// <summary>
        /// Pushes the state down through the parent controller, so this method can be called only
        /// once the parent-taking constructor has run.
        /// </summary>
        private void SetControlStates()
        {
            _parent.SetControlStatesDeep(AwsActionScopeSecurityGroup());
        }

        /// <summary>
        /// Wraps one permission rule and exposes its parts as strings for the rules table columns.
        /// </summary>
        private class ipPermissionsProxy : NSObject
        {
            public ipPermissionsProxy(IpPermission awsInstanceTypes)
            {
                AwsIpPermission = awsInstanceTypes;
            }

            public IpPermission AwsIpPermission { get; set; }

            [Export("ipProtocol")]
            string ipProtocol
            {
                get { return AwsIpPermission.IpProtocol; }
            }

            [Export("ipRanges")]
            string ipRanges
            {
                get
                {
                    var ipv4Ranges = AwsIpPermission.Ipv4Ranges;
                    if (ipv4Ranges == null)
                    {
                        return string.Empty;
                    }

                    return string.Join(" ", AwsIpPermission.Ipv4Ranges.Select(ipv4Range => ipv4Range.CidrIp).ToArray());
                }
            }

            [Export("ports")]
            string ports
            {
                get
                {
                    // A missing FromPort or one equal to -1 shows the localized all label;
                    // otherwise FromPort 22 and ToPort 22 display as "22 - 22".
                    if (AwsIpPermission.FromPort.GetValueOrDefault(-1) != -1)
                    {
                        return $"{AwsIpPermission.FromPort} - {AwsIpPermission.ToPort}";
                    }

                    return UIResources.lblAll;
                }
            }

            [Export("userIdGroupPairs")]
            string userIdGroupPairs
            {
                get
                {
                    // Each pair shows as its group id, or its user id when it has no group.
                    return string.Join(" ", AwsIpPermission.UserIdGroupPairs.Select(pair => pair.GroupId ?? pair.UserId).ToArray());
                }
            }
        }

        /// <summary>
        /// Wraps one security group and exposes its description, id and name for binding by key;
        /// the wrapped model object also serves to match and restore the selection after a reload.
        /// </summary>
        private class securityGroupsProxy : NSObject
        {
            public securityGroupsProxy(SecurityGroup awsInstanceTypes)
            {
                AwsSecurityGroup = awsInstanceTypes;
            }

            public SecurityGroup AwsSecurityGroup { get; set; }

            [Export("description")]
            string description
            {
                get { return AwsSecurityGroup.Description; }
            }

            [Export("groupId")]
            string groupId
            {
                get { return AwsSecurityGroup.GroupId; }
            }

            [Export("groupName")]
            string groupName
            {
                get { return AwsSecurityGroup.GroupName; }
            }
        }

        #region Strongly typed outlets

        [Outlet]
        AppKit.NSArrayController acPermissions { get; set; }

        [Outlet]
        AppKit.NSArrayController acSecurityGroups { get; set; }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes each outlet that is still set and then clears its reference.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acSecurityGroups != null) 
            {
				acSecurityGroups.Dispose ();
                acSecurityGroups = null;
			}

            if (acPermissions != null) 
            {
				acPermissions.Dispose ();
                acPermissions = null;
			}
		}

		#endregion
	}
}
