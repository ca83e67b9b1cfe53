/*
 * Runs a quick-connect dialog that takes a host, user name and password and opens a connection of
 * a chosen type without a saved entry. AwakeFromNib fills the type pop-up from fixed session kinds
 * plus session templates and fills the host combo box from the stored quick-connect history.
 * Picking a type writes its tag to the options at once, so the OK handler reads the type from the
 * options rather than from the pop-up. The dialog host calls OnOkClick before it accepts, and a
 * false result means no connection was opened.
 */
using Client;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	public partial class QuickConnectViewController : Client.BaseViewController, IToolStripMenuItemContainer
	{
		/// <summary>
		/// Built in code rather than in the nib, so it gets its button type, bezel, title and click
		/// handler in AwakeFromNib.
		/// </summary>
		private NSButton _btnClearHistory = new NSButton();

		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				// Hands the clear-history button to the dialog host as an extra control.
				return new NSButton[] { _btnClearHistory };	
			}
		}

		public QuickConnectView View
		{
			get { return (QuickConnectView)base.View; }
		}

		partial void butBrowseClick(NSObject sender)
		{
			// A view with no window passes null to SelectHost. When no host is chosen, the combo
			// box text is left as it was.
			var window = this.View.Window != null ? this.View.Window.ToIWindow() : null;
			var host = Kernel.UIService.SelectHost(window);
			if (host != null)
			{
				this.cmbHost.StringValue = host;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Outside a dialog host, the OK title and the pre-OK hook are not set, but the rest of
			// the setup still runs.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butConnect;
				DialogHost.BeforeOKClick = OnOkClick;
			}

			this._btnClearHistory.SetButtonType(NSButtonType.MomentaryPushIn);
			this._btnClearHistory.BezelStyle = NSBezelStyle.Rounded;
			this._btnClearHistory.Title = UIResources.butClearHistory;
			this._btnClearHistory.Activated += this.OnClearHistoryActivated;

			this.CreateMenu();
			this.pvPassword.ShowOptionButton = false;
			this.pvPassword.ShowToggleButton = true;

			// Each history entry becomes one combo box item, in the stored order.
			this.cmbHost.Add(OptionManager.Options.QuickConnect.Select(x => x.ToNSString()).ToArray());
		}

		public override bool OnBeforeOKClick()
		{
			return this.OnOkClick();
		}

		private void OnClearHistoryActivated(object sender, EventArgs args)
		{
			// Clears and saves the stored history first, then empties the combo box, so the list
			// does not return when the dialog next opens.
			OptionManager.Options.QuickConnect.Clear();
			OptionManager.SaveOptions();
			this.cmbHost.RemoveAll();
		}
		
		private void CreateMenu()
		{
			var menu = new NSMenu();
			// Turned off so AppKit leaves the items' enabled state alone; the validation callbacks
			// below decide it.
			menu.AutoEnablesItems = false;

			// Holds the item whose tag equals the saved quick-connect type. A later match replaces
			// an earlier one, so the last match wins.
			IToolStripMenuItem selectedItem = null;

			//rdp
			var rdpItem = new ToolStripMenuItem
			{
				Image = ImageResources.SessionRDPSmall,
				Name = "rdp",
				Text = BusinessResources.ConnectionType_RDPConfigured,
				Tag = "rdp",
				Command = new Command
				{
					Target = this,
					Handler = this.OnItemSelected,
				}
			};
			menu.AddItem(rdpItem);
			if (OptionManager.Options.QuickConnectType == (string)rdpItem.Tag)
			{
				selectedItem = rdpItem;
			}

			//wayk
			var waykItem = new ToolStripMenuItem
			{
				Image = ImageResources.SessionWaykSmall,
				Name = "wayk",
				Text = BusinessResources.ConnectionType_Wayk,
				Tag = "wayk",
				Command = new Command
				{
					Target = this,
					Handler = this.OnItemSelected,
				}
			};
			menu.AddItem(waykItem);
			if (OptionManager.Options.QuickConnectType == (string)waykItem.Tag)
			{
				selectedItem = waykItem;
			}

			//SSHshell
			var sshShellItem = new ToolStripMenuItem
			{
				Image = ImageResources.SessionSshShellSmall,
				Name = "sshShell",
				Text = BusinessResources.ConnectionType_SSHShell,
				Tag = "sshShell",
				Command = new Command
				{
					Target = this,
					Handler = this.OnItemSelected,
				}
			};
			menu.AddItem(sshShellItem);
			if (OptionManager.Options.QuickConnectType == (string)sshShellItem.Tag)
			{
				selectedItem = sshShellItem;
			}

			var webBrowser = new ToolStripMenuItem
			{
				Image = ImageResources.SessionWebBrowserSmall,
				Name = "webBrowser",
				Text = BusinessResources.ConnectionType_WebBrowser,
				Tag = "webBrowser",
				Command = new Command
				{
					Target = this,
					Handler = this.OnItemSelected,
				}
			};
			menu.AddItem(webBrowser);
			if (OptionManager.Options.QuickConnectType == (string)webBrowser.Tag)
			{
				selectedItem = webBrowser;
			}

			var ard = new ToolStripMenuItem
			{
				Image = ImageResources.SessionAppleRemoteDesktopSmall,
				Name = "ard",
				Text = BusinessResources.ConnectionType_AppleRemoteDesktop,
				Tag = "ard",
				Command = new Command
				{
					Target = this,
					Handler = this.OnItemSelected,
				}
			};
			menu.AddItem(ard);
			if (OptionManager.Options.QuickConnectType == (string)ard.Tag)
			{
				selectedItem = ard;
			}

			var vnc = new ToolStripMenuItem
			{
				Image = ImageResources.SessionVNCSmall,
				Name = "vnc",
				Text = BusinessResources.ConnectionType_VNC,
				Tag = "vnc",
				Command = new Command
				{
					Target = this,
					Handler = this.OnItemSelected,
				}
			};
			menu.AddItem(vnc);
			if (OptionManager.Options.QuickConnectType == (string)vnc.Tag)
			{
				selectedItem = vnc;
			}

			menu.AddItem(new ToolStripSeparator());

			//Templates
			foreach (var t in Kernel.TemplateService.Templates.Where(t => Kernel.ConnectionDefinitionService.IsSessionType(t, false)).ToArray())
			{
				var templateItem = new ToolStripMenuItem(TemplateManager.GetTemplateName(t));
				templateItem.Tag = t.ID.ToString();
				templateItem.Image = Kernel.ImageService.GetSmallImage(t);
				templateItem.Command = new Command
				{
					Target = this,
					Handler = this.OnItemSelected,
				};

				menu.AddItem(templateItem);
				if (OptionManager.Options.QuickConnectType == (string)templateItem.Tag)
				{
					selectedItem = templateItem;
				}
			}

			this.pubConnecType.Menu = menu;

			// When the saved type matches no item, for example a template that was deleted, the
			// code makes no selection.
			if (null != selectedItem)
			{
				this.pubConnecType.SelectItem((NSMenuItem)selectedItem);
			}
		}

		private bool OnOkClick()
		{
			var hostName = this.cmbHost.StringValue;
			var userName = this.Username.StringValue;
			var password = this.pvPassword.Value;

			// An empty host returns false without saving anything or trying to connect.
			if (string.IsNullOrEmpty(hostName))
			{
				return false;
			}

			// With DefaultOpenEmbedded set the mode is NewTabOrEmbedded; otherwise it is NewTab.
			var connectionMode = OptionManager.Options.DefaultOpenEmbedded ? OpenConnectionMode.NewTabOrEmbedded : OpenConnectionMode.NewTab;

			var connected = QuickConnectManager.QuickConnect(new QuickConnectParameter
			{
				HostName = hostName,
				UserName = userName,
				Password = password.ToSecureString(),
				QuickConnectType = OptionManager.Options.QuickConnectType,
				ConnectionMode = connectionMode
			});

			if (!connected)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Exported so the Objective-C side can call it by selector. It forwards to the managed
		/// overload with EventArgs.Empty.
		/// </summary>
		[Export ("OnItemSelected:")]
	    private void OnItemSelected(NSObject sender)
	    {
			OnItemSelected(sender, EventArgs.Empty);
	    }
        
		private void OnItemSelected(object sender, EventArgs e)
		{
			var item = sender as IToolStripMenuItem;
			// Senders that are not tool-strip items, or whose tag is not a string, are ignored.
			// Every other pick is saved to the options straight away.
			if (null != item && item.Tag is string)
			{
				OptionManager.Options.QuickConnectType = (string)item.Tag;
				OptionManager.SaveOptions();
			}
		}

		public NSObject ToNSObject()
		{
			return this;
		}

		public bool ValidateMenuItem(ToolStripMenuItem item)
		{
			return true;
		}

		/// <summary>
		/// Sets the toolbar item's enabled state from ShouldEnable and returns that same value.
		/// </summary>
		public bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
		{
			item.Enabled = toolStripItem.ShouldEnable();
			return item.Enabled;
		}

		public override bool Release()
		{
			// If the base refuses to release, the method returns false and leaves the click
			// handler attached.
			if (!base.Release())
				return false;

			this._btnClearHistory.Activated -= this.OnClearHistoryActivated;
			return true;
		}
	}
}
