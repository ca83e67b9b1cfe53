/*
 * Lists AWS instances through an NSArrayController bound to an array of NSObject wrappers, one per
 * AwsInstance, whose exported properties the table columns read by key. LoadDataInControls
 * replaces that array and reselects the previously selected instance by its id. ViewDidLoad starts
 * key-value observing of the controller's selection, and each selection change recomputes the
 * available actions from the selected instance's state code and pushes them to the parent
 * controller. Start, stop, reboot and terminate act on the selected instance through AwsManager,
 * using the parent's API call info, and return its error info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Aws Instances view controller.
	/// </summary>
	[Register("AwsInstancesViewController")]
	public class AwsInstancesViewController : BaseViewController
	{
		#region Constants

		/// <summary>
		/// These keys must match the Export name of the instances property and the array
		/// controller's selection key, or change notifications and observing will not reach the
		/// bindings.
		/// </summary>
		const string PropertyKey_Instances = "instances";
		const string PropertyKey_SelectedObjects = "selectedObjects";

		/// <summary>
		/// GetActionState compares the selected instance's State.Code only against these two
		/// values; any other code leaves every action disabled.
		/// </summary>
		const int CodeRunning = 16;
		const int CodeStopped = 80;

		#endregion

		#region Sub-Types



		/// <summary>
		/// Used as an ObjC-model to allow binding to Table Column
		/// (for instance, Properties must be exposed as Attribute).
		/// </summary>
		class AwsInstanceObjCModel : NSObject
		{
			#region Lifetime

			/// <summary>
			/// Initializes a new instance of the <see cref="AwsInstancesViewController.AwsInstanceObjCModel"/> class.
			/// </summary>
			/// <param name="awsInstance">Aws instance.</param>
			public AwsInstanceObjCModel(AwsInstance awsInstance)
			{
				// Every exported getter below reads through this stored instance.
				AwsInstance = awsInstance;
			}

			#endregion

			#region Variables

			AwsInstance _awsInstance;

			#endregion

			#region Properties

			/// <summary>
			/// Gets the aws instance.
			/// </summary>
			/// <value>The aws instance.</value>
			public AwsInstance AwsInstance
			{
				get
				{
					return _awsInstance;
				}
				set
				{
					_awsInstance = value;
				}
			}



			/// <summary>
			/// The getters only forward to the wrapped AwsInstance and send no change
			/// notifications, so the table shows new values only when the whole array is replaced
			/// through the instances setter.
			/// </summary>
			[Export("groupId")]
			public string GroupId
			{
				get
				{
					return AwsInstance.GroupId;
				}
			}



			[Export("instanceId")]
			public string InstanceId
			{
				get
				{
					return AwsInstance.InstanceId;
				}
			}



			[Export("instanceType")]
			public string InstanceType
			{
				get
				{
					return AwsInstance.InstanceType;
				}
			}



			[Export("ipAddress")]
			public string IpAddress
			{
				get
				{
					return AwsInstance.IpAddress;
				}
			}



			[Export("keyName")]
			public string KeyName
			{
				get
				{
					return AwsInstance.KeyName;
				}
			}



			[Export("name")]
			public string Name
			{
				get
				{
					return AwsInstance.Name;
				}
			}



			[Export("nameOrDnsName")]
			public string NameOrDnsName
			{
				get
				{
					return AwsInstance.NameOrDnsName;
				}
			}



			[Export("platform")]
			public string Platform
			{
				get
				{
					return AwsInstance.Platform;
				}
			}



			[Export("privateDnsName")]
			public string PrivateDnsName
			{
				get
				{
					return AwsInstance.PrivateDnsName;
				}
			}



			[Export("privateIpAddress")]
			public string PrivateIpAddress
			{
				get
				{
					return AwsInstance.PrivateIpAddress;
				}
			}



			[Export("publicDnsName")]
			public string PublicDnsName
			{
				get
				{
					return AwsInstance.PublicDnsName;
				}
			}



			[Export("stateName")]
			public string StateName
			{
				get
				{
					return AwsInstance.StateName;
				}
			}



			[Export("tags")]
			public string Tags
			{
				get
				{
					return AwsInstance.Tags;
				}
			}

			#endregion
		}

		#endregion

		#region Lifetime

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsInstancesViewController"/>
		/// class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public AwsInstancesViewController(IntPtr handle)
			: base(handle)
		{
		}



		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsInstancesViewController"/>
		/// class.
		/// </summary>
		/// <param name="coder">Coder.</param>
		[Export("initWithCoder:")]
		// ReSharper disable once UnusedMember.Global
		public AwsInstancesViewController(NSCoder coder) : base(coder)

		{
		}



		/// <summary>
		/// The parent supplies the API call info for the instance actions and receives the action
		/// states from SetARBindings.
		/// </summary>
		public AwsInstancesViewController(EmbeddedAwsViewController parent)
			: base(AwsInstancesView.NibName, NSBundle.MainBundle)
		{

			_parentViewController = parent;
		}

		#endregion

		#region Variables

		private readonly EmbeddedAwsViewController _parentViewController;

		AwsInstanceObjCModel[] _instances;
		/// <summary>
		/// Holds an instance id so LoadDataInControls can reselect it after the array is rebuilt.
		/// </summary>
		string _iid;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the current instance.
		/// </summary>
		/// <value>The current instance.</value>
		public AwsInstance CurrentInstance
		{
			// Only the first selected object counts; the result is null when the selection is null
			// or empty, or when its first item is not a wrapper model.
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

				AwsInstanceObjCModel item = this.acInstances.SelectedObjects[0] as AwsInstanceObjCModel;

				if (item == null)
				{
					return null;
				}

				return item.AwsInstance;
			}
		}



		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>The view.</value>
		public new AwsInstancesView View
		{
			get
			{
				return (AwsInstancesView)base.View;
			}
		}



		[Export(PropertyKey_Instances)]
		AwsInstanceObjCModel[] instances
		{
			get
			{
				return this._instances;
			}
			set
			{
				// Wrapping the assignment in WillChangeValue and DidChangeValue lets the array
				// controller bound to this key reload its rows.
				this.WillChangeValue(PropertyKey_Instances);

				this._instances = value;

				this.DidChangeValue(PropertyKey_Instances);
			}
		}



		[Outlet]
		NSArrayController acInstances { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Launch is always disabled here. Example: code 80 enables only start; code 16 enables
		/// stop, reboot, terminate and connect but not start; no selection disables everything.
		/// </summary>
		public EmbeddedAwsViewController.AwsActionState GetActionState()
		{
			EmbeddedAwsViewController.AwsActionState actionState = new EmbeddedAwsViewController.AwsActionState();

			actionState.InstanceCanLaunch = false;

			if (CurrentInstance == null)
			{
				actionState.InstanceCanStart = false;
				actionState.InstanceCanStop = false;
				actionState.InstanceCanReboot = false;
				actionState.InstanceCanTerminate = false;
				actionState.InstanceCanBeUsedToConnect = false;

				return actionState;
			}

			AwsInstance instance = CurrentInstance;

			actionState.InstanceCanStart = (instance.State.Code == CodeStopped);
			actionState.InstanceCanStop = (instance.State.Code == CodeRunning);
			actionState.InstanceCanReboot = (instance.State.Code == CodeRunning);
			actionState.InstanceCanTerminate = (instance.State.Code == CodeRunning);
			actionState.InstanceCanBeUsedToConnect = (instance.State.Code == CodeRunning);

			return actionState;
		}




			/// <summary>
		/// Loads the data in the controls.
		/// </summary>
		/// <param name="awsInstances">Aws instances.</param>
		public void LoadDataInControls(List< AwsInstance > awsInstances)
		{
			// A null list only refreshes the action states and leaves the current rows and
			// selection as they are.
			if(awsInstances == null)
			{
				SetARBindings();
				return;
			}

			if(awsInstances.Count == 0)
			{
				// The states are refreshed before the rows are cleared, while the old selection
				// may still be in place.
				SetARBindings();

				this.instances = new AwsInstanceObjCModel[0];
				return;
			}

			// Replacing the array may change the selection; the id is read beforehand, so _iid
			// holds the selection from before the reload.
			AwsInstance currentInstance = this.CurrentInstance;
			_iid = currentInstance?.InstanceId;


			this.instances = awsInstances
				.Select(m => new AwsInstanceObjCModel(m))
				.ToArray();


			if (this.instances != null)
			{
				// If no rebuilt item carries the saved id, the selection ends up empty.
				this.acInstances.SelectedObjects = this.instances.Where(m => m.InstanceId == _iid).ToArray();
			}
		}



		/// <summary>
		/// Returns null when nothing is selected; otherwise returns the error info that AwsManager
		/// fills in.
		/// </summary>
		public AwsManager.AwsErrorInfo RebootCurrentInstance()
		{
			if(this.CurrentInstance == null)
			{
				return null;
			}

			// The selected instance's id is also kept in _iid here.
			_iid = this.CurrentInstance.InstanceId;

			AwsManager.AwsErrorInfo errorInfo;

			bool result = AwsManager.RebootInstance(_parentViewController.AwsApiCallInfo, _iid, out errorInfo);

			return errorInfo;
		}



		/// <summary>
		/// The instance is read from the selection at call time; a null return also means nothing
		/// was selected.
		/// </summary>
		public AwsManager.AwsErrorInfo StartCurrentInstance()
		{
			if (this.CurrentInstance == null)
			{
				return null;
			}

			AwsManager.AwsErrorInfo errorInfo;

			bool result = AwsManager.StartInstance(_parentViewController.AwsApiCallInfo, this.CurrentInstance.InstanceId, out errorInfo);

			return errorInfo;
		}



		/// <summary>
		/// Like StartCurrentInstance, but asks AwsManager to stop the selected instance.
		/// </summary>
		public AwsManager.AwsErrorInfo StopCurrentInstance()
		{
			if (this.CurrentInstance == null)
			{
				return null;
			}

			AwsManager.AwsErrorInfo errorInfo;

			bool result = AwsManager.StopInstance(_parentViewController.AwsApiCallInfo, this.CurrentInstance.InstanceId, out errorInfo);

			return errorInfo;
		}



		/// <summary>
		/// Like StartCurrentInstance, but asks AwsManager to terminate the selected instance.
		/// </summary>
		public AwsManager.AwsErrorInfo TerminateCurrentInstance()
		{
			if (this.CurrentInstance == null)
			{
				return null;
			}

			AwsManager.AwsErrorInfo errorInfo;

			bool result = AwsManager.TerminateInstance(_parentViewController.AwsApiCallInfo, this.CurrentInstance.InstanceId, out errorInfo);

			return errorInfo;
		}

		#endregion

		#region Lifecycle Events

		public override void ViewDidLoad()
		{
			// Until this runs, selection changes do not update the parent's action states.
			ObservingHandler.StartObserving(this.acInstances, PropertyKey_SelectedObjects, NSKeyValueObservingOptions.New, this.SimpleObserveValueEvent_SelectedObjects);
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// The change values are ignored; the whole action state is rebuilt from the current
		/// selection.
		/// </summary>
		void SimpleObserveValueEvent_SelectedObjects()
		{
			this.SetARBindings();
		}

		#endregion

		#region AR Handling

		/// <summary>
		/// Pushes the state computed from the current selection to the parent through
		/// SetControlStatesDeep.
		/// </summary>
		void SetARBindings()
		{
			_parentViewController.SetControlStatesDeep(GetActionState());
		}

		#endregion

		#region Designer

		/// <summary>
		/// Disposes the array controller outlet and clears the reference so it is not used again.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (acInstances != null)
			{
				acInstances.Dispose();
				acInstances = null;
			}
		}

		#endregion
	}
}
