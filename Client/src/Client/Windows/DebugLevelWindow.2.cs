/*
 * Lets the user pick a combination of DebugLevel flags from a check list. Setting DebugLevel fills
 * the tree store with one row per enum value, checked when all of that value's bits are set;
 * reading it adds the checked rows' values back together. Row activation and checkbox toggles both
 * flip a row's check through ToggleRows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;

namespace Client.Windows
{
	public class DebugLevelWindow : BaseModalDialog
	{
		#region Constants

		/// <summary>
		/// Store columns: 0 holds the bool check state, 1 the translated name shown to the user,
		/// and 2 the DebugLevel value itself.
		/// </summary>
		private const int MODEL_COLUMN_TOGGLED = 0;
		private const int MODEL_COLUMN_VALUE = 2;

		#endregion

		#region UI Controls

		[Builder.Object] private readonly Image imgHeader;
		[Builder.Object] private readonly Label lblTitle;
		[Builder.Object] private readonly SearchEntry txtSearch;
		[Builder.Object] private readonly TreeStore storeDebugLevels;
		[Builder.Object] private readonly Button butOk;

		#endregion

		#region Constructors

		public DebugLevelWindow() : this(BuilderHelper.CreateBuilder())
		{
		}

		private DebugLevelWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(DebugLevelWindow)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
		}

		#endregion

		#region Properties

		public DebugLevel DebugLevel
		{
			get
			{
				var debugLevels = new List<DebugLevel>();

				// Gathers the values of checked rows, which are then summed as integers: checked
				// rows holding 1 and 4 give 5.
				this.storeDebugLevels.Foreach((model, _, iter) =>
				{
					var enabledValue = model.GetValue(iter, MODEL_COLUMN_TOGGLED);

					// Returning false tells Foreach to keep walking; an unchecked row or a
					// non-bool cell adds nothing.
					if (!(enabledValue is bool isChecked) || !isChecked)
						return false;

					var ioValue = model.GetValue(iter, MODEL_COLUMN_VALUE);

					if (ioValue is DebugLevel debugLevelValue)
					{
						debugLevels.Add(debugLevelValue);
					}

					return false;
				});

				// ReSharper disable once PossibleInvalidCastException
				return (DebugLevel) debugLevels.Cast<int>().Sum();
			}
			set
			{
				this.storeDebugLevels.Clear();

				// Rows are sorted by translated name, so display order follows the current
				// language rather than the enum's declaration order.
				foreach (var debugLevelValue in Enum.GetValues(typeof(DebugLevel)).Cast<DebugLevel>().OrderBy(LocalizationManager.TranslateEnum))
				{
					// A row is checked only when every bit of its value is in value: with value 5,
					// a row for 4 is checked and a row for 2 is not.
					this.storeDebugLevels.AppendValues((value & debugLevelValue) == debugLevelValue, LocalizationManager.TranslateEnum(debugLevelValue), debugLevelValue);
				}
			}
		}

		public string HeaderTitle
		{
			set => this.lblTitle.Text = value;
		}
		
		public Pixbuf HeaderImage
		{
			set => this.imgHeader.Pixbuf = value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Flips the check of the row at a tree path string; an unknown path or a non-bool cell
		/// leaves the store unchanged.
		/// </summary>
		private void ToggleRows(string path)
		{
			if (!this.storeDebugLevels.GetIterFromString(out var treeIter, path))
				return;

			var enabledValue = this.storeDebugLevels.GetValue(treeIter, MODEL_COLUMN_TOGGLED);

			if (!(enabledValue is bool isChecked))
				return;

			this.storeDebugLevels.SetValue(treeIter, MODEL_COLUMN_TOGGLED, !isChecked);
		}

		#endregion

		#region Events Delegates

		private void OnRowActivated(object sender, RowActivatedArgs args)
		{
			this.ToggleRows(args.Path.ToString());
		}

		private void OnCellToggled(object sender, ToggledArgs args)
		{
			this.ToggleRows(args.Path);
		}

		#endregion
	}
}
