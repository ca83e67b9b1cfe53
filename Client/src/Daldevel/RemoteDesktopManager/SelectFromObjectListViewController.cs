/*
 * Drives a sheet dialog that shows a list of arbitrary objects under a header with a title and
 * image, and reports the one the user picks. The constructor only stores the title, image and
 * values. AwakeFromNib copies them into the header and the array controller, clears the selection
 * and binds the host's OK button to it. Double-clicking a selected row closes the dialog with OK,
 * and CurrentItem then returns the chosen object.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SelectFromObjectListViewController : BaseViewController
	{
		/// <summary>
		/// Wraps any object for the array controller and shows it through its ToString under the
		/// value key, or as an empty string when the object is null.
		/// </summary>
		private class ArrayItem : NSObject
		{
			public ArrayItem(object item)
			{
				Item = item;
			}

			public object Item { get; private set; }

			[Export("value")]
			public string Value
			{
				get
				{
					if (this.Item == null) return string.Empty;

					return this.Item.ToString();
				}
			}
		}

		#region Members

		private readonly Image _image;
		private readonly string _title;
		private readonly IEnumerable<object> _values;

		#endregion Members

		#region Constructors

		public SelectFromObjectListViewController(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SelectFromObjectListViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// The stored values are read only in AwakeFromNib; values may be null, in which case the
		/// list stays empty.
		/// </summary>
		public SelectFromObjectListViewController(string title, Image image, IEnumerable<object> values) : base(
			"SelectFromObjectListViewController", NSBundle.MainBundle)
		{
			this._title = title;
			this._image = image;
			this._values = values;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Returns the first selected row's object, or null when nothing is selected.
		/// </summary>
		public object CurrentItem
		{
			get
			{
				if (this.acValues.SelectedObjects != null && this.acValues.SelectedObjects.Length > 0)
				{
					var arrayItem = this.acValues.SelectedObjects[0] as ArrayItem;
					return arrayItem?.Item;
				}

				return null;
			}
		}

		public new SelectFromObjectListView View => (SelectFromObjectListView)base.View;

		#endregion

		#region Base Class Override

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.Image = this._image;
			this.hvHeaderView.Title = this._title;

			if (this._values != null)
			{
				foreach (var value in this._values)
				{
					this.acValues.AddObject(new ArrayItem(value));
				}

				// Starts with an empty selection, so the user must pick a row before OK or a
				// double-click can take effect.
				this.acValues.SelectionIndexes = new NSIndexSet();
			}

			this.tcValues.DoubleClick += TableViewOnClicked;

			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Bind("enabled", this.acValues, "selectedObjects", NSDictionary.FromObjectAndKey(
					new HasSelectionTransformer(),
					AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		/// <summary>
		/// Blocks OK when the base check fails or no row is selected.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			if (this.acValues.SelectedObjects == null || this.acValues.SelectedObjects.Length == 0)
				return false;

			return true;
		}
		
		#endregion Base Class Override

		#region Events

		/// <summary>
		/// Closes with OK only when a row is selected and a dialog host exists; otherwise the
		/// double-click is ignored.
		/// </summary>
		void TableViewOnClicked(object sender, EventArgs e)
		{
			if (this.acValues.SelectedObjects == null || this.acValues.SelectedObjects.Length == 0)
				return;

			if (this.DialogHost == null)
				return;

			this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		}

		#endregion
	}
}
