/*
 * Lets the user pick one connection type descriptor from an outline view. AwakeFromNib loads the
 * descriptors for the controller's ConnectionType, sorted by name and filtered, as TreeNodes in a
 * SimpleTreeModel, then sizes the view. A change to the model's selectedObjects raises
 * OnSelectedTypeDescriptorChanged, and a double-click closes the hosting dialog with OK. Release
 * removes the observer and the double-click handler that AwakeFromNib added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TypeDescriptorSelectionView")]
	public class TypeDescriptorSelectionView : BaseView
	{
		public TypeDescriptorSelectionView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TypeDescriptorSelectionView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("TypeDescriptorSelectionViewController")]
	public class TypeDescriptorSelectionViewController : BaseViewController
	{
		private const string TypeDescriptorsModelKey = "typeDescriptorsModel";
		/// <summary>
		/// Upper limit for the height that EvaluatePreferredSize computes.
		/// </summary>
		private const float PreferredMaxHeight = 760f;

		/// <summary>
		/// Only the ConnectionType constructor sets this; the nib constructors leave the default,
		/// which GetConnectionTypeDescriptors still passes to the service.
		/// </summary>
		private readonly ConnectionType connectionType;
		private readonly SimpleTreeModel typeDescriptorsModel = new SimpleTreeModel();
		private bool enabled = true;

		public TypeDescriptorSelectionViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TypeDescriptorSelectionViewController(NSCoder coder)
			: base(coder)
		{
		}

		public TypeDescriptorSelectionViewController(ConnectionType type)
			: base("TypeDescriptorSelectionViewController", NSBundle.MainBundle)
		{
			this.connectionType = type;
		}

		[Outlet]
		private NSTreeController tcTypeDescriptors { get; set; }

		[Outlet]
		private NSOutlineView ovTypeDescriptors { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (this.tcTypeDescriptors != null)
			{
				this.tcTypeDescriptors.Dispose();
				this.tcTypeDescriptors = null;
			}

			if (this.ovTypeDescriptors != null)
			{
				this.ovTypeDescriptors.Dispose();
				this.ovTypeDescriptors = null;
			}
		}

		public event EventHandler OnSelectedTypeDescriptorChanged;

		public IConnectionTypeDescriptor[] AdditionalExcludedDescriptor { get; set; }

		/// <summary>
		/// Change notifications are sent only when the value really changes, and their key must
		/// match the exported name.
		/// </summary>
		[Export("enabled")]
		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				if (this.enabled != value)
				{
					this.WillChangeValue("enabled");
					this.enabled = value;
					this.DidChangeValue("enabled");
				}
			}
		}

		/// <summary>
		/// Lazy: the tree controller's selection is read only when enumerated, and each node's
		/// content is the TypeDescriptorView set by AddConnectionType.
		/// </summary>
		public IEnumerable<IConnectionTypeDescriptor> SelectedTypeDescriptors
		{
			get
			{
				foreach (TreeNode typeDescriptorNode in this.tcTypeDescriptors.SelectedObjects)
				{
					yield return typeDescriptorNode.GetContentObject<TypeDescriptorView>().TypeDescriptor;
				}
			}
		}

		[Export("typeDescriptorsModel")]
		public SimpleTreeModel TypeDescriptorsModel => this.typeDescriptorsModel;

		public new TypeDescriptorSelectionView View => (TypeDescriptorSelectionView)base.View;

		public override void AwakeFromNib()
		{
			this.ovTypeDescriptors.Delegate = new ConnectionTypeOutlineViewDelegate();

			// One descriptor at a time (this version has no ConnectionType.Multiple that would
			// allow several).
			this.ovTypeDescriptors.AllowsMultipleSelection = false;			
			this.ovTypeDescriptors.DoubleClick += this.OnOutlineViewDoubleClick;

			// Rows must be loaded first, because the preferred size is measured from the last row.
			this.LoadConnectionTypes();
			this.EvaluatePreferredSize();

			// Paired with RemoveObserver in Release; the key must match the one checked in
			// ObserveValue.
			this.TypeDescriptorsModel.AddObserver(this, (NSString)"selectedObjects", 0, IntPtr.Zero);

			base.AwakeFromNib();
		}

		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			if ((control == this.TypeDescriptorsModel) && (keyPath == "selectedObjects"))
			{
				var handler = this.OnSelectedTypeDescriptorChanged;
				handler?.Invoke(this, EventArgs.Empty);
			}
		}

		public override bool Release()
		{
			// If the base release declines, the observer and handler stay in place.
			if (!base.Release())
			{
				return false;
			}

			this.TypeDescriptorsModel.RemoveObserver(this, (NSString)"selectedObjects");
			this.ovTypeDescriptors.DoubleClick -= this.OnOutlineViewDoubleClick;
			return true;
		}

		protected static ConnectionTypeDescriptor ToConnectionTypeDescriptor(IConnectionTypeDescriptor connectionTypeDescriptor)
		{
			// Null for any descriptor that is not a ConnectionTypeDescriptor.
			return connectionTypeDescriptor as ConnectionTypeDescriptor;
		}

		protected virtual void AddConnectionType(IConnectionTypeDescriptor typeDescriptor)
		{
			// The node shows the descriptor's Name, and its content wraps the descriptor so
			// SelectedTypeDescriptors can get it back.
			var typeDescriptorNode = new TreeNode(typeDescriptor.Name);
			typeDescriptorNode.ContentObject = new TypeDescriptorView(typeDescriptor);

			var insertedIndex = this.TypeDescriptorsModel.InsertObject(typeDescriptorNode);
		}

		protected virtual IConnectionTypeDescriptor[] GetConnectionTypeDescriptors()
		{
			return Kernel.ConnectionTypeService.GetDescriptors(this.connectionType);
		}

		/// <summary>
		/// Excluded if listed in AdditionalExcludedDescriptor, unsupported by SupportService, or a
		/// ConnectionTypeDescriptor in the Metadata category; a supported descriptor in Metadata is
		/// therefore dropped.
		/// </summary>
		protected virtual bool IsExcludedDescriptor(IConnectionTypeDescriptor connectionTypeDescriptor)
		{
			if (!ArrayUtils.IsNullOrEmpty(this.AdditionalExcludedDescriptor))
			{
				if (Array.IndexOf(this.AdditionalExcludedDescriptor, connectionTypeDescriptor) >= 0)
				{
					return true;
				}
			}
			
			var connDescriptor = ToConnectionTypeDescriptor(connectionTypeDescriptor);

			if (connectionTypeDescriptor != null)
			{
				if (!Kernel.SupportService.IsSupported(connectionTypeDescriptor))
				{
					return true;
				}
			}

			if (connDescriptor != null)
			{
				return connDescriptor.ConnectionCategory == ConnectionCategory.Metadata;
			}

			return false;
		}

		private void OnOutlineViewDoubleClick(object sender, EventArgs e)
		{
			// With no DialogHost the double-click has no effect.
			this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
		}

		private void LoadConnectionTypes()
		{
			var typeDescriptors = this.GetConnectionTypeDescriptors();
			// Sorted in place by Name, so AddConnectionType gets the kept descriptors in name
			// order.
			Array.Sort(typeDescriptors, (a, b) => a.Name.CompareTo(b.Name));

			foreach (var typeDescriptor in typeDescriptors)
			{
				if (this.IsExcludedDescriptor(typeDescriptor))
				{
					continue;
				}

				this.AddConnectionType(typeDescriptor);
			}
		}

		private void EvaluatePreferredSize()
		{
			// Height is the bottom of the last row: a row at Y 380 with height 20 gives 400, which
			// is kept; 900 would be capped at 760.
			var lastObject = this.ovTypeDescriptors.RectForRow(this.ovTypeDescriptors.RowCount - 1);
			var preferredHeight = lastObject.Y + lastObject.Height;

			this.View.PreferredSize = new CGSize(this.ovTypeDescriptors.Frame.Size.Width, Math.Min(preferredHeight, PreferredMaxHeight));
		}

		private class ConnectionTypeOutlineViewDelegate : NSOutlineViewDelegate
		{
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				// Every row gets a view made from the "DataCell" identifier, whatever the item or
				// column.
				return outlineView.MakeView("DataCell", this);
			}
		}
	}
}
