using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Controls
{
	/// <summary>
	/// The content of the multiple enum values selector's popover: one check box per available value
	/// (the values are flags, combined in EnumValues), with Cancel and OK. Closing the popover by any
	/// way but Cancel keeps the boxes checked.
	/// </summary>
	public class MultipleEnumValuesSelectionViewController : NSViewController
	{
		private const float RowHeight = 22;
		private const float Margin = 12;
		private const float Width = 260;

		private readonly List<NSButton> checkBoxes = new List<NSButton>();
		private readonly NSView valuesView = new NSView();
		private Scaffolds.EnumValueModel[] availableEnumValues;
		private int enumValues;
		private bool viewLoaded;

		/// <summary>Closes the popover; the selector view sets it.</summary>
		public EventHandler Close { get; set; }

		public bool Canceled { get; private set; }

		public Scaffolds.EnumValueModel[] AvailableEnumValues
		{
			get => availableEnumValues;
			set
			{
				availableEnumValues = value;
				CreateCheckBoxes();
			}
		}

		/// <summary>The checked values, or-ed together.</summary>
		public int EnumValues
		{
			get => enumValues;
			set
			{
				enumValues = value;
				UpdateCheckBoxes();
			}
		}

		/// <summary>Prepares a new opening: nothing canceled yet.</summary>
		public void Reset()
		{
			Canceled = false;
		}

		public override void LoadView()
		{
			var view = new NSView(new CGRect(0, 0, Width, 40));

			var cancelButton = NSButton.CreateButton(UIResources.butCancel, () =>
			{
				Canceled = true;
				Close?.Invoke(this, EventArgs.Empty);
			});
			cancelButton.Frame = new CGRect(Width - 2 * 88 - Margin, 6, 84, 28);

			var okButton = NSButton.CreateButton(UIResources.butOk, () =>
			{
				Close?.Invoke(this, EventArgs.Empty);
			});
			okButton.Frame = new CGRect(Width - 88 - Margin, 6, 84, 28);

			view.AddSubview(valuesView);
			view.AddSubview(cancelButton);
			view.AddSubview(okButton);
			View = view;
			viewLoaded = true;

			CreateCheckBoxes();
		}

		private void CreateCheckBoxes()
		{
			foreach (var checkBox in checkBoxes)
			{
				checkBox.RemoveFromSuperview();
			}

			checkBoxes.Clear();

			var values = availableEnumValues ?? Array.Empty<Scaffolds.EnumValueModel>();
			var height = values.Length * RowHeight;

			// The first value is on top: rows are laid out downwards from the top of the list.
			for (var i = 0; i < values.Length; i++)
			{
				var value = values[i];
				var checkBox = NSButton.CreateButton(value.Text, () => ToggleValue(value));
				checkBox.SetButtonType(NSButtonType.Switch);
				checkBox.Frame = new CGRect(Margin, height - (i + 1) * RowHeight, Width - 2 * Margin, RowHeight);
				checkBoxes.Add(checkBox);
				valuesView.AddSubview(checkBox);
			}

			valuesView.Frame = new CGRect(0, 40, Width, height);

			// The popover takes its size from the preferred content size, so it grows with the list.
			PreferredContentSize = new CGSize(Width, height + 40 + Margin);
			if (viewLoaded)
			{
				View.SetFrameSize(PreferredContentSize);
			}

			UpdateCheckBoxes();
		}

		private void ToggleValue(Scaffolds.EnumValueModel value)
		{
			enumValues ^= value.Value;
			UpdateCheckBoxes();
		}

		private void UpdateCheckBoxes()
		{
			var values = availableEnumValues ?? Array.Empty<Scaffolds.EnumValueModel>();
			for (var i = 0; i < checkBoxes.Count && i < values.Length; i++)
			{
				checkBoxes[i].State = (values[i].Value & enumValues) != 0 ? NSCellStateValue.On : NSCellStateValue.Off;
			}
		}
	}
}
