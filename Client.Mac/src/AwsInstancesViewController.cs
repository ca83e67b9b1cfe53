/*
 * Lists AWS instances in a table bound to the acInstances array controller. It exposes the
 * selected instance and runs start, stop, reboot and terminate requests against it.
 * LoadDataInControls wraps each instance in an InstanceItem, replaces the observable instances
 * array and restores the previous selection by InstanceId. Observing the controller's
 * selectionIndexes, added in ViewDidLoad and removed in Release, triggers GetActionState on every
 * change. The result goes to the parent through SetControlStatesDeep, so the parent's buttons
 * follow the selected instance's state. The action methods use the parent's AwsApiCallInfo and
 * return the error info from AwsManager, or null when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsInstancesViewController")]
	public partial class AwsInstancesViewController : BaseViewController
	{
		private readonly EmbeddedAwsViewController parent;
		/// <summary>
		/// Holds the id of the last instance rebooted; it is written and read only inside
		/// RebootCurrentInstance.
		/// </summary>
		private string selectedInstaceId = null;

		public AwsInstancesViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public AwsInstancesViewController(NSCoder coder) : base (coder) { }

		public AwsInstancesViewController(EmbeddedAwsViewController parent) : base ("AwsInstancesViewController", NSBundle.MainBundle)
		{
			this.parent = parent;
		}

		#region Properties

		/// <summary>
		/// Exported so the table binding can read it; the setter raises will/did-change
		/// notifications around the assignment so bound controls reload.
		/// </summary>
		[Export("instances")]
		private InstanceItem[] instances
		{
			get
			{
				return this._instances;
			}
			set
			{
				this.WillChangeValue("instances"); 

				this._instances = value;
				 
				this.DidChangeValue("instances");
			}
		}

		private InstanceItem[] _instances;

		/// <summary>
		/// Returns the first selected instance, or null when there is no selection or the selected
		/// object is not an InstanceItem.
		/// </summary>
		public AwsInstance CurrentInstance
		{
			get
			{
				if (this.acInstances.SelectedObjects == null)
				{
					return null;
				}

				if (this.acInstances.SelectedObjects.Length == 0)
				{
					return null;
				}

				var item = this.acInstances.SelectedObjects[0] as InstanceItem;

				if (item == null)
				{
					return null;
				}

				return item.AwsInstance;
			}
		}

		public new AwsInstancesView View
		{
			get { return (AwsInstancesView)base.View; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Launch is never offered from this list. With no selection every flag is false. Otherwise
		/// start is enabled only for state code 80, and stop, reboot, terminate and connect only
		/// for code 16. For example, code 80 yields InstanceCanStart true and the rest false, and
		/// any code other than 80 or 16 disables all of them.
		/// </summary>
		public EmbeddedAwsViewController.AwsActionState GetActionState()
		{
			var state = new EmbeddedAwsViewController.AwsActionState();

			state.InstanceCanLaunch = false;

			if (this.CurrentInstance == null)
			{
				state.InstanceCanStart = false;
				state.InstanceCanStop = false;
				state.InstanceCanReboot = false;
				state.InstanceCanTerminate = false;
				state.InstanceCanBeUsedToConnect = false;

				return state;
			}

			// Reading CurrentInstance once keeps all five flags computed from the same selected
			// object.
			var instance = this.CurrentInstance;
			state.InstanceCanStart = instance.State.Code == 80;
			state.InstanceCanStop = instance.State.Code == 16;
			state.InstanceCanReboot = instance.State.Code == 16;
			state.InstanceCanTerminate = instance.State.Code == 16;
			state.InstanceCanBeUsedToConnect = instance.State.Code == 16;

			return state;
		}

		public void LoadDataInControls(List<AwsInstance> awsInstances)
		{
			// A null list leaves the table untouched and only refreshes the parent's button
			// states.
			if (awsInstances == null)
			{
				LoadControlStates();
					
				return;
			}

			// Here the button states are computed before the table is cleared, so they come from
			// whatever selection existed at that moment.
			if (awsInstances.Count == 0)
			{
				LoadControlStates();
				this.instances = new InstanceItem[0];
					
				return;
			}

			// The selected id is taken before the array is replaced so it can be reselected in the
			// new list.
			var instance = this.CurrentInstance;
			string selectedInstanceId = null;

			if (instance != null)
			{
				selectedInstanceId = instance.InstanceId;
			}

			this.instances = awsInstances.Select(i => new InstanceItem(i)).ToArray();
				
			if (this.instances != null)
			{
				// Reselects by id: an instance still present after a refresh stays selected; if it
				// is gone or none was selected (id null), the selection becomes empty unless an
				// item has a null InstanceId.
				this.acInstances.SelectedObjects = this.instances.Where(i => i.InstanceId == selectedInstanceId).ToArray();
			}
		}

		/// <summary>
		/// Only selectionIndexes changes are handled here, by recomputing the button states; any
		/// other key goes to the base implementation.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selectionIndexes")
			{
				this.SelectInstance();
				
			}
			else
			{
				base.ObserveValue(keyPath, ofObject, change, context);
			}
		}

		/// <summary>
		/// Stores the selected id in selectedInstaceId before the reboot request; returns null with
		/// no selection, otherwise the error info the call produced.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo RebootCurrentInstance()
		{
			if (this.CurrentInstance == null)
			{
				return null;
			}

			this.selectedInstaceId = this.CurrentInstance.InstanceId;
			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo errorInfo;
			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.RebootInstance(this.parent.AwsApiCallInfo, this.selectedInstaceId, out errorInfo);
			
			return errorInfo;
		}
		
		/// <summary>
		/// Null comes back both when nothing is selected and when the call leaves errorInfo null.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo StartCurrentInstance()
		{
			if (this.CurrentInstance == null)
			{
				return null;
			}

			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo errorInfo;
			// CurrentInstance is read again here, so the id comes from the selection at the moment
			// of the call.
			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.StartInstance(this.parent.AwsApiCallInfo, this.CurrentInstance.InstanceId, out errorInfo);

			return errorInfo;
		}
		
		/// <summary>
		/// Same pattern as StartCurrentInstance, sending a stop request for the selected instance.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo StopCurrentInstance()
		{
			if (this.CurrentInstance == null)
			{
				return null;
			}

			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo errorInfo;
			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.StopInstance(this.parent.AwsApiCallInfo, this.CurrentInstance.InstanceId, out errorInfo);

			return errorInfo;
		}
		
		/// <summary>
		/// Same pattern, sending a terminate request for the selected instance; returns null when
		/// nothing is selected.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo TerminateCurrentInstance()
		{
			if (this.CurrentInstance == null)
			{
				return null;
			}

			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.AwsErrorInfo errorInfo;
			Daldevel.RemoteDesktopManager.Business.Aws.AwsManager.TerminateInstance(this.parent.AwsApiCallInfo, this.CurrentInstance.InstanceId, out errorInfo);
			
			return errorInfo;
		}

		#endregion

		#region BaseViewController

		public override void ViewDidLoad()
		{
			// Registers this controller for selection changes; this must be balanced by the
			// RemoveObserver call in Release.
			this.acInstances.AddObserver(this, "selectionIndexes", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		/// <summary>
		/// The observer is removed only after the base release succeeds; if it fails, notifications
		/// keep arriving.
		/// </summary>
		public override bool Release ()
		{
			if (base.Release () == false)
			{
				return false;
			}

			this.acInstances.RemoveObserver (this, "selectionIndexes",IntPtr.Zero);
			return true;
		}

		#endregion

		#region Event Handlers

		private void SelectInstance()
		{
			this.LoadControlStates();
		}

		private void LoadControlStates()
		{
			this.parent.SetControlStatesDeep(this.GetActionState());
		}

		#endregion

		/// <summary>
		/// Wraps an AwsInstance as an NSObject whose exported getters give the table columns
		/// key-value names; every getter reads through to AwsInstance when called.
		/// </summary>
		private class InstanceItem : NSObject
		{
			public InstanceItem(Daldevel.RemoteDesktopManager.Business.Aws.AwsInstance awsInstance)
			{
				this.AwsInstance = awsInstance;
			}

			[Export("instanceId")]
			public string InstanceId
			{
				get
				{
					return this.AwsInstance.InstanceId;
				}
			}

			[Export("instanceType")]
			public string InstanceType
			{
				get
				{
					return this.AwsInstance.InstanceType;
				}
			}

			[Export("ipAddress")]
			public string IpAddress
			{
				get
				{
					return this.AwsInstance.IpAddress;
				}
			}

			[Export("keyName")]
			public string KeyName
			{
				get
				{
					return this.AwsInstance.KeyName;
				}
			}

			[Export("name")]
			public string Name
			{
				get
				{
					return this.AwsInstance.Name;
				}
			}

			[Export("nameOrDnsName")]
			public string NameOrDnsName
			{
				get
				{
					return this.AwsInstance.NameOrDnsName;
				}
			}

			[Export("platform")]
			public string Platform
			{
				get
				{
					return this.AwsInstance.Platform;
				}
			}

			[Export("privateIpAddress")]
			public string PrivateIpAddress
			{
				get
				{
					return this.AwsInstance.PrivateIpAddress;
				}
			}

			[Export("publicDnsName")]
			public string PublicDnsName
			{
				get
				{
					return this.AwsInstance.PublicDnsName;
				}
			}

			[Export("privateDnsName")]
			public string PrivateDnsName
			{
				get
				{
					return this.AwsInstance.PrivateDnsName;
				}
			}

			[Export("stateName")]
			public string StateName
			{
				get
				{
					return this.AwsInstance.StateName;
				}
			}

			[Export("groupId")]
			public string GroupId
			{
				get
				{
					return this.AwsInstance.GroupId;
				}
			}

			[Export("tags")]
			public string Tags
			{
				get
				{
					return this.AwsInstance.Tags;
				}
			}

			public Daldevel.RemoteDesktopManager.Business.Aws.AwsInstance AwsInstance { get; set; }
		}
	}
}
