/*
 * Shows the rows of a data table in a dialog and lets the user pick one or, optionally, several.
 * The data-table constructor stores the model, column bindings and selection mode. AwakeFromNib
 * then sizes the view, builds one table column per binding, wires double-click to confirm the
 * choice and ties the dialog's OK button to the list selection. Extra buttons added through
 * AddAdditionalButton are handed to the dialog host, and their target and action are cleared on
 * release.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using AppKit;
using Client;
using Daldevel.IO;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectScreenDisplayViewController")]
	public class SelectScreenDisplayViewController : BaseViewController
	{
		private const string KeyListModel = "listModel";

		/// <summary>
		/// Filled by AddAdditionalButton and handed to the dialog host through
		/// AdditionalDialogControls.
		/// </summary>
		private readonly List<NSButton> _additionalButtons = new List<NSButton>();
		private readonly ColumnBinding[] _columnBinding;
		private readonly bool _multiSelect;
		[Outlet] private NSArrayController acList { get; set; }

		[Export(KeyListModel)] public DataTableModel ListModel { get; set; }

		[Outlet] private NSTableView tvList { get; set; }
		private float _width = 600;

		public SelectScreenDisplayViewController(IntPtr handle) : base(handle) { Initialize(); }

		[Export("initWithCoder:")]
		public SelectScreenDisplayViewController(NSCoder coder) : base(coder) { Initialize(); }

		public SelectScreenDisplayViewController(Core.DataTable values, ColumnBinding[] bindings, bool multiSelect = false)
			: base(nameof(SelectScreenDisplayViewController), NSBundle.MainBundle)
		{
			ListModel = new DataTableModel(values);
			_columnBinding = bindings;
			_multiSelect = multiSelect;
		}

		private void ReleaseDesignerOutlets()
		{
			if (acList != null)
			{
				acList.Dispose();
				acList = null;
			}
			if (tvList != null)
			{
				tvList.Dispose();
				tvList = null;
			}
		}

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return _additionalButtons;
			}
		}

		public SelectScreenDisplayView View
		{
			get
			{
				return (SelectScreenDisplayView)base.View;
			}
		}

		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public void AddAdditionalButton(string text, EventHandler clickEvent)
		{
			NSButton button = new NSButton();
			button.Title = text;
			button.Activated += clickEvent;

			_additionalButtons.Add(button);
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Keeps the nib's height and replaces only the width, so Width must be set before the
			// nib loads; for example, Width 600 over a 400-high frame gives 600x400.
			View.PreferredSize = new CGSize(Width, View.Frame.Height);

			tvList.DoubleClick += tvList_DoubleClick;

			_columnBinding.ForEach(ColumnBindingEvent);

			// The name enabled2 combines with any other enabled binding on the button, and
			// canRemove needs a selection in the array controller, so OK stays disabled while
			// nothing is selected.
			DialogHost.OKButton.Bind(new NSString("enabled2"), acList, "canRemove", new NSDictionary());

			tvList.AllowsMultipleSelection = _multiSelect;
		}

		public void Close()
		{
			DialogHost.Close();
		}

		public override bool Release()
		{
			// If the base release declines, the extra buttons keep their target and action and
			// false is passed on.
			if (!base.Release())
			{
				return false;
			}

			foreach (NSButton b in _additionalButtons)
			{
				ClearButtonEvents(b);
			}
			return true;
		}

		private static void ClearButtonEvents(NSButton b)
		{
			// Detaches the handlers attached to the button by clearing its target and action.
			b.Target = null;
			b.Action = null;
		}

		private void CreateColumn(ColumnBinding binding)
		{
			ModelBinder.BindColumn(tvList, acList, binding);
		}

		private void ConfirmIfSelected()
		{
			// A double-click on empty space leaves nothing selected, so the OK click is skipped.
			if (!ArrayUtils.IsNullOrEmpty(acList.SelectedObjects))
			{
				DialogHost.OKButton.PerformClick(this);
			}
		}

		private void tvList_DoubleClick(object sender, EventArgs e)
		{
			ConfirmIfSelected();
		}

		private void ColumnBindingEvent(ColumnBinding obj)
		{
			CreateColumn(obj);
		}
	}
}
