using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// One tab of the iTerm entry editor: a column of settings of the entry's ITermConnection, each a label beside its
	/// control. The page shows the stored values when its view loads and writes them back when OK is clicked.
	/// </summary>
	public abstract class ITermConnectionSettingsPageViewController : BaseSettingsViewController
	{
		const int RowHeight = 30;
		const int LabelWidth = 200;
		const int ControlWidth = 240;

		readonly List<Row> rows = new List<Row>();
		bool shown;

		protected ITermConnectionSettingsPageViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, null, null)
		{
		}

		/// <summary>
		/// The settings of the entry being edited.
		/// </summary>
		protected ITermConnection ITerm => ConnectionModel.Connection.ITerm;

		/// <summary>
		/// Adds the page's rows, top to bottom.
		/// </summary>
		protected abstract void AddRows();

		public override void LoadView()
		{
			AddRows();

			var view = new BaseView(new CGRect(0, 0, LabelWidth + ControlWidth + 8, rows.Count * RowHeight));
			view.PreferredSize = view.Frame.Size;

			// AppKit counts y up from the bottom, so the first row is placed highest.
			var y = view.Frame.Height;
			foreach (var row in rows)
			{
				y -= RowHeight;
				var label = NSTextField.CreateLabel(row.Name);
				label.Frame = new CGRect(0, y, LabelWidth, 22);
				row.Control.Frame = new CGRect(LabelWidth + 8, y, ControlWidth, 22);
				view.AddSubview(label);
				view.AddSubview(row.Control);
				row.Load();
			}

			View = view;
			shown = true;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// A page whose view never loaded has shown nothing, so it changes nothing.
			if (shown)
			{
				rows.ForEach(row => row.Save());
			}

			return true;
		}

		protected NSTextField Text(string name, Func<string> get, Action<string> set)
		{
			var field = new NSTextField();
			rows.Add(new Row(name, field, () => field.StringValue = get() ?? string.Empty, () => set(field.StringValue)));
			return field;
		}

		protected NSTextField Number(string name, Func<int> get, Action<int> set)
		{
			var field = new NSTextField();
			rows.Add(new Row(name, field, () => field.IntValue = get(), () => set(field.IntValue)));
			return field;
		}

		protected void Check(string name, Func<bool> get, Action<bool> set)
		{
			var box = new NSButton { Title = name };
			box.SetButtonType(NSButtonType.Switch);
			rows.Add(new Row(name, box, () => box.State = get() ? NSCellStateValue.On : NSCellStateValue.Off, () => set(box.State == NSCellStateValue.On)));
		}

		protected void Choice<T>(string name, Func<T> get, Action<T> set) where T : struct, Enum
		{
			var values = Enum.GetValues<T>();
			var popUp = new NSPopUpButton();
			popUp.AddItems(values.Select(v => v.ToString()).ToArray());
			rows.Add(new Row(name, popUp, () => popUp.SelectItem(Array.IndexOf(values, get())), () => set(popUp.IndexOfSelectedItem < 0 ? get() : values[popUp.IndexOfSelectedItem])));
		}

		sealed class Row
		{
			public Row(string name, NSControl control, Action load, Action save)
			{
				Name = name;
				Control = control;
				Load = load;
				Save = save;
			}

			public string Name { get; }
			public NSControl Control { get; }
			public Action Load { get; }
			public Action Save { get; }
		}
	}
}
