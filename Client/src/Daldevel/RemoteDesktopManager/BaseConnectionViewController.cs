using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Base of the editor pages of one entry, shown inside a host that sets the edit and override
	/// modes. The page edits the entry it is created with through its model (exported as
	/// "connectionModel" for the controls' bindings). The host asks it for its preferred size,
	/// hands it the image and the types the user chose, and asks OnBeforeOKClick before saving.
	/// </summary>
	[Register("BaseConnectionViewController")]
	public class BaseConnectionViewController : BaseViewController
	{
		private ConnectionModel connectionModel;

		public BaseConnectionViewController(IntPtr handle) : base(handle)
		{
		}

		public BaseConnectionViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BaseConnectionViewController(NSCoder coder) : base(coder)
		{
		}

		public BaseConnectionViewController(Connection connection, string nibName, NSBundle bundle) : base(nibName, bundle)
		{
			Connection = connection;
			ConnectionModel = connection == null ? null : new ConnectionModel(connection);
		}

		public Connection Connection { get; private set; }

		[Export("connectionModel")]
		public ConnectionModel ConnectionModel
		{
			get { return connectionModel; }
			set
			{
				WillChangeValue("connectionModel");
				connectionModel = value;
				DidChangeValue("connectionModel");
			}
		}

		public ConnectionEditMode ConnectionEditMode { get; set; }

		public ConnectionOverrideMode ConnectionOverrideMode { get; set; }

		/// <summary>
		/// True when the page edits a template rather than an entry (its name may stay empty).
		/// </summary>
		public bool IsTemplateMode { get; set; }

		/// <summary>
		/// The name the entry takes when the user gives none.
		/// </summary>
		public string DefaultName { get; set; }

		/// <summary>
		/// True when the page edits an entry that is not saved yet.
		/// </summary>
		public bool IsNew { get; set; }

		/// <summary>
		/// A new entry may be saved only in a folder where the user may add entries; otherwise the
		/// reason is shown and the save stops.
		/// </summary>
		protected bool CanSaveInGroup(string group, bool isNew)
		{
			if (!isNew)
			{
				return true;
			}

			var result = SecurityManager.CanAddInGroup(group);

			if (!result.Result)
			{
				Kernel.UIService.ShowValidationMessage(GlobalManager.CreateCanSaveErrorMessage(result));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets the view's PreferredSize for the host.
		/// </summary>
		public virtual void CalculatePreferredSize()
		{
		}

		/// <summary>
		/// Stores the types the user picked for the entry.
		/// </summary>
		public virtual void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
		}

		/// <summary>
		/// Shows the entry's image.
		/// </summary>
		public virtual void SetImage(NSImage image)
		{
		}
	}
}
