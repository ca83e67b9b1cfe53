/*
 * Lists alternate hosts for the user to choose from; SelectedItem returns the chosen host name.
 * When custom hosts are allowed, the Custom button asks for a name and appends it to the list. OK
 * is enabled only while a row is selected, and activating a row clicks OK through the same check.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Collections.Generic;

namespace Client.Windows.Select
{
	public class SelectAlternateHostWindow : BaseModalDialog
	{
		public SelectAlternateHostWindow(string[] alternateHosts, bool alternateHostAllowCustomHost = false) : this(alternateHosts, alternateHostAllowCustomHost, BuilderHelper.CreateBuilder())
		{
		}

		const int MODEL_COLUMN_NAME = 0;

		[Gtk.Builder.Object]
		private readonly Gtk.TreeView treeAlternateHosts;
		[Gtk.Builder.Object]
		private readonly Gtk.TreeStore storeAlternateHosts;
		[Gtk.Builder.Object]
		private readonly Gtk.Button butCustom;
		[Gtk.Builder.Object]
		private readonly Gtk.Button butOk;

		private SelectAlternateHostWindow(string[] alternateHosts, bool alternateHostAllowCustomHost, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectAlternateHostWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			RefreshTree(alternateHosts.ToList());
			if (alternateHostAllowCustomHost)
			{
				// The handler is attached only when custom hosts are allowed; otherwise the Custom
				// button has no handler from this code.
				butCustom.Clicked += (sender, args) =>
				{
					using (var window = new NewNameWindow())
					{
						window.HeaderTitle = MsgResources.TheHostIsRequired;
						window.Label = UIResources.lblAlternateHost;
						window.HeaderImage = (Gdk.Pixbuf)ImageResources.SessionHostLarge;
						var response = window.Run();
						// Only an OK response with a non-empty name adds a row; the new host is
						// appended but not selected.
						if (response == (int)Gtk.ResponseType.Ok)
						{
							if (!string.IsNullOrEmpty(window.NewName))
							{
								storeAlternateHosts.AppendValues(window.NewName);
							}
						}
					}
				};
			}
		}

		public string SelectedItem
		{
			get
			{
				if (!treeAlternateHosts.Selection.GetSelected(out var model, out var iter))
				{
					return null;
				}

				// The host name is read from column 0 of the selected row.
				return model.GetValue(iter, MODEL_COLUMN_NAME) as string;
			}
		}

		private void RefreshTree(List<string> listHosts)
		{
			storeAlternateHosts.Clear();

			// An empty list leaves the store cleared.
			if (listHosts == null || listHosts.IsEmpty())
			{
				return;
			}

			foreach (var alternateHost in listHosts)
			{
				storeAlternateHosts.AppendValues(alternateHost);
			}
		}

		private void OnSelectionChange(object sender, EventArgs args)
		{
			// OK is enabled only while a row is selected, so SelectedItem is not null when OK is
			// clicked.
			butOk.Sensitive = SelectedItem != null;
		}

		private void OnSelect(object sender, Gtk.RowActivatedArgs args)
		{
			// Checking Sensitive keeps row activation from bypassing the rule that OK needs a
			// selection.
			if (butOk.Sensitive)
			{
				butOk.Click();
			}
		}
	}
}
