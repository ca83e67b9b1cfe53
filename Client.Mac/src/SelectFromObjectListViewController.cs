/*
 * A dialog page that lists arbitrary objects in a table and hands back the one picked. The
 * constructor stores the title, image and values. AwakeFromNib wraps each value in NSObjectClass,
 * fills the array controller, clears the selection, hooks the table's double click and binds the
 * host's OK button to whether anything is selected. CurrentItem unwraps the first selected
 * wrapper, and both OK and a double click need a selection.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	using System;

	using AppKit;
	using Foundation;

	using Client;

    using Core.Graphics;

	using RemoteDesktopManager.Business;
	using System.Collections.Generic;

	[Foundation.Register("SelectFromObjectListViewController")]
	public class SelectFromObjectListViewController : BaseViewController
	{
		public SelectFromObjectListViewController(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public SelectFromObjectListViewController(NSCoder coder) : base(coder)
		{

		}

		/// <summary>
		/// The stored fields are only read in AwakeFromNib, when the interface file has been
		/// loaded.
		/// </summary>
		public SelectFromObjectListViewController(string title, IImage image, IEnumerable<object> values) : base("SelectFromObjectListViewController", NSBundle.MainBundle)
		{
			_title = title;
			_image = image;
			_values = values;
		}

		public object CurrentItem
		{
			get
			{
				// Returns only the first selected object when several are selected, and null when
				// nothing is.
				if (acValues.SelectedObjects != null && acValues.SelectedObjects.Length > 0)
				{
					if (acValues.SelectedObjects[0] is NSObjectClass item)
						return item.Item;
				}

				return null;
			}
		}

		public SelectFromObjectListView View => (SelectFromObjectListView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.NSImage = _image.ToNSImage();
			hvHeaderView.Title = _title;

			if (_values != null)
			{
				foreach (var item in _values)
				{
					acValues.AddObject(new NSObjectClass(item));
				}

				// An empty index set starts the dialog with no row selected, so the OK binding
				// below leaves OK disabled.
				acValues.SelectionIndexes = new NSIndexSet();
			}

			tcValues.DoubleClick += evTableView_DoubleClick;

			if (DialogHost != null)
			{
				// The count of selected objects passes through HasSelectionTransformer before
				// reaching OK's Enabled.
				DialogHost.OKButton.Bind("Enabled", acValues, "selectedObjects.@count", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			if (acValues.SelectedObjects == null || acValues.SelectedObjects.Length == 0)
				return false;

			return true;
		}

		void evTableView_DoubleClick(object sender, EventArgs e)
		{
			if (acValues.SelectedObjects == null || acValues.SelectedObjects.Length == 0)
				return;

			if (DialogHost == null)
				return;

			// Closes with OK straight from the double click; it returns early when there is no
			// selection or no host.
			DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		}

		[Outlet]
		private NSArrayController acValues { get; set; }

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private NSTableView tcValues { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (acValues != null)
			{
				acValues.Dispose();
				acValues = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (tcValues != null)
			{
				tcValues.Dispose();
				tcValues = null;
			}
		}

		private class NSObjectClass : NSObject
		{
			public NSObjectClass(object item)
			{
				this.Item = item;
			}

			public object Item { get; private set; }

			/// <summary>
			/// Exported as value for bindings; shows the item's ToString, or an empty string for a
			/// null item.
			/// </summary>
			[Export("value")]
			public string Value => Item != null ? Item.ToString() : string.Empty;

		}
		
		private readonly IImage _image;
		private readonly string _title;
		private readonly IEnumerable<object> _values;
	}
}
