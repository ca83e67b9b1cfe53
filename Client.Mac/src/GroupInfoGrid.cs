/*
 * Bindable row object that holds a name plus view, add, edit and delete flags, each with an
 * enabled flag beside it. Every exported setter wraps its write in WillChangeValue and
 * DidChangeValue so Cocoa bindings see the change. Clone and CopyWithZone produce copies for code
 * that copies rows.
 */
using AppKit;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	public class GroupInfoGrid : NSObject, ICloneable
	{

		public GroupInfoGrid(IntPtr handle) : base(handle)
		{
			
		}

		/// <summary>
		/// Copies the name and the four right flags only; ID and the four enabled flags keep their
		/// defaults in the copy.
		/// </summary>
		public GroupInfoGrid(GroupInfoGrid groupInfoGrid)
		{
			Name = groupInfoGrid.Name;
			CanView = groupInfoGrid.CanView;
			CanAdd = groupInfoGrid.CanAdd;
			CanEdit = groupInfoGrid.CanEdit;
			CanDelete = groupInfoGrid.CanDelete;
		}

		/// <summary>
		/// Sets each flag through its setter, which raises change notifications even though the
		/// values are already false.
		/// </summary>
		public GroupInfoGrid()
		{
			CanView = false;
			CanAdd = false;
			CanEdit = false;
			CanDelete = false;
		}

		[Export("canAdd")]
		public bool CanAdd
		{
			get { return _canAdd; }
			set
			{
				WillChangeValue("canAdd");
				_canAdd = value;
				DidChangeValue("canAdd");
			}
		}
		private bool _canAdd;

		[Export("canAddEnabled")]
		public bool CanAddEnabled
		{
			get { return _canAddEnabled; }
			set
			{
				WillChangeValue("canAddEnabled");
				_canAddEnabled = value;
				DidChangeValue("canAddEnabled");
			}
		}
		private bool _canAddEnabled;

		[Export("canDelete")]
		public bool CanDelete
		{
			get { return _canDelete; }
			set
			{
				WillChangeValue("canDelete");
				_canDelete = value;
				DidChangeValue("canDelete");
			}
		}
		private bool _canDelete;

		[Export("canDeleteEnabled")]
		public bool CanDeleteEnabled
		{
			get { return _canDeleteEnabled; }
			set
			{
				WillChangeValue("canDeleteEnabled");
				_canDeleteEnabled = value;
				DidChangeValue("canDeleteEnabled");
			}
		}
		private bool _canDeleteEnabled;

		[Export("canEdit")]
		public bool CanEdit
		{
			get { return _canEdit; }
			set
			{
				WillChangeValue("canEdit");
				_canEdit = value;
				DidChangeValue("canEdit");
			}
		}
		private bool _canEdit;

		[Export("canEditEnabled")]
		public bool CanEditEnabled
		{
			get { return _canEditEnabled; }
			set
			{
				WillChangeValue("canEditEnabled");
				_canEditEnabled = value;
				DidChangeValue("canEditEnabled");
			}
		}
		private bool _canEditEnabled;

		[Export("canView")]
		public bool CanView
		{
			get { return _canView; }
			set
			{
				WillChangeValue("canView");
				_canView = value;
				DidChangeValue("canView");
			}
		}
		private bool _canView;

		/// <summary>
		/// Not exported and raises no change notification, so bindings cannot observe it.
		/// </summary>
		public Guid ID { get; set; }


		[Export("name")]
		public string Name
		{
			get { return _name; }
			set
			{
				WillChangeValue("name");
				_name = value;
				DidChangeValue("name");
			}
		}
		private string _name;

		public virtual object Clone()
		{
			return new GroupInfoGrid(this);
		}

		[Export("copyWithZone:")]
		public virtual NSObject CopyWithZone(nint zone)
		{
			// Retains the copy and then autoreleases it, so the native object stays alive until
			// the current autorelease pool drains after it is returned to native code.
			var copy = (GroupInfoGrid)Clone();
			copy.DangerousRetain();
			copy.DangerousAutorelease();
			return copy;
		}
	}
}
