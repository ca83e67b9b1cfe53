/*
 * Sets up the session menu items of the session menu manager. Each item gets an icon name, a Name
 * taken from its own field name, display text, and a Command that binds a click handler on this
 * manager. A few items also get ribbon text, a template image or a keyboard shortcut.
 * InitOpenMenus wires the open, view, close, log-off and document items and fills the MnuOpen
 * submenu. InitStatusMenus builds the status submenu from an edit item, a separator and one entry
 * per connection status descriptor.
 */
using System;
using System.Collections.Generic;
using Client;
using Client.Images;
using Core.Graphics;
using Core.Types;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public partial class SessionMenuManager : BaseMenuManager
	{
		#region Open menus

		/// <summary>
		/// Only the first five items configured here set TextRibbon, each to the same resource
		/// string as Text; the remaining items get Text only.
		/// </summary>
		private void InitOpenMenus()
		{
			MnuOpenConnection.SvgName = SvgNames.Connect;
			MnuOpenConnection.Name = nameof(MnuOpenConnection);
			// A modifier mask of zero makes the shortcut the bare d key, with no Command or other
			// modifier held.
			MnuOpenConnection.KeyEquivalent = "d";
			MnuOpenConnection.KeyEquivalentModifierMask = 0;
			MnuOpenConnection.Text = UIResources.mnuOpenConnection;
			MnuOpenConnection.TextRibbon = UIResources.mnuOpenConnection;
			// Every Command here has Target set to this, so every handler named below is a method
			// of this manager rather than of a form or view.
			MnuOpenConnection.Command = new Command { Target = this, Handler = MnuOpenConnection_Click };

			MnuSwitchConnectionRepository.SvgName = SvgNames.Navigation;
			MnuSwitchConnectionRepository.Name = nameof(MnuSwitchConnectionRepository);
			MnuSwitchConnectionRepository.Text = UIResources.mnuSwitchConnectionRepository;
			MnuSwitchConnectionRepository.TextRibbon = UIResources.mnuSwitchConnectionRepository;
			MnuSwitchConnectionRepository.Command = new Command { Target = this, Handler = MnuSwitchConnectionRepository_Click };

			MnuSelectAndOpen.SvgName = SvgNames.Connect;
			MnuSelectAndOpen.Name = nameof(MnuSelectAndOpen);
			MnuSelectAndOpen.Text = UIResources.mnuSelectAndOpen;
			MnuSelectAndOpen.TextRibbon = UIResources.mnuSelectAndOpen;
			MnuSelectAndOpen.Command = new Command { Target = this, Handler = MnuSelectAndOpen_Click };

			MnuCheckIn.SvgName = SvgNames.CheckIn;
			MnuCheckIn.Name = nameof(MnuCheckIn);
			MnuCheckIn.Text = UIResources.mnuCheckIn;
			MnuCheckIn.TextRibbon = UIResources.mnuCheckIn;
			MnuCheckIn.Command = new Command { Target = this, Handler = MnuCheckIn_Click };

			MnuCheckOut.SvgName = SvgNames.CheckOut;
			MnuCheckOut.Name = nameof(MnuCheckOut);
			MnuCheckOut.Text = UIResources.mnuCheckOut;
			MnuCheckOut.TextRibbon = UIResources.mnuCheckOut;
			MnuCheckOut.Command = new Command { Target = this, Handler = MnuCheckOut_Click };

			// This item reuses MnuOpenConnection_Click, so choosing it opens a connection the same
			// way as MnuOpenConnection. Unlike that item, it has no shortcut and no ribbon text,
			// but it does get a template image.
			MnuDefaultOpenConnection.SvgName = SvgNames.Connect;
			// The template image comes from a bundled resource converted with ToDrawingImage, and
			// is set alongside SvgName rather than replacing it.
			MnuDefaultOpenConnection.TemplateImage = Resources.PlayTemplate.ToDrawingImage();
			MnuDefaultOpenConnection.Name = nameof(MnuDefaultOpenConnection);
			MnuDefaultOpenConnection.Text = UIResources.mnuDefaultOpenConnection;
			MnuDefaultOpenConnection.Command = new Command { Target = this, Handler = MnuOpenConnection_Click };

			MnuExportDocument.SvgName = SvgNames.SaveAs;
			MnuExportDocument.Name = nameof(MnuExportDocument);
			MnuExportDocument.Text = UIResources.mnuExportDocument;
			MnuExportDocument.Command = new Command { Handler = MnuExportDocument_Click, Target = this};

			MnuDataEntryView.SvgName = SvgNames.View;
			MnuDataEntryView.TemplateImage = Resources.ViewTemplate.ToDrawingImage();
			MnuDataEntryView.Name = nameof(MnuDataEntryView);
			MnuDataEntryView.Text = UIResources.mnuDataEntryView;
			MnuDataEntryView.Command = new Command { Target = this, Handler = MnuDataEntryViewClick };

			MnuDataEntryExternalView.SvgName = SvgNames.External;
			MnuDataEntryExternalView.Name = nameof(MnuDataEntryExternalView);
			MnuDataEntryExternalView.Text = UIResources.mnuDataEntryExternalView;
			MnuDataEntryExternalView.Command = new Command { Target = this, Handler = MnuDataEntryExternalViewClick };

			MnuDataEntryEmbeddedView.SvgName = SvgNames.Embedded;
			MnuDataEntryEmbeddedView.Name = nameof(MnuDataEntryEmbeddedView);
			MnuDataEntryEmbeddedView.Text = UIResources.mnuDataEntryEmbeddedView;
			MnuDataEntryEmbeddedView.Command = new Command { Target = this, Handler = MnuDataEntryEmbeddedViewClick };

			// MnuDataEntryPasswordView and MnuPasswordView share the same text and the same
			// handler. Of the two, only this one gets a template image.
			MnuDataEntryPasswordView.SvgName = SvgNames.ViewPassword;
			MnuDataEntryPasswordView.TemplateImage = Resources.PasswordTemplate.ToDrawingImage();
			MnuDataEntryPasswordView.Name = nameof(MnuDataEntryPasswordView);
			MnuDataEntryPasswordView.Text = UIResources.mnuDataEntryPasswordView;
			MnuDataEntryPasswordView.Command = new Command { Target = this, Handler = MnuPasswordViewClick };

			MnuPasswordView.SvgName = SvgNames.ViewPassword;
			MnuPasswordView.Name = nameof(MnuPasswordView);
			MnuPasswordView.Text = UIResources.mnuDataEntryPasswordView;
			MnuPasswordView.Command = new Command { Target = this, Handler = MnuPasswordViewClick };

			MnuFocus.SvgName = SvgNames.Focus;
			MnuFocus.Name = nameof(MnuFocus);
			MnuFocus.Text = UIResources.mnuFocus;
			MnuFocus.Command = new Command { Target = this, Handler = MnuFocus_Click };

			MnuUnhideCurrent.SvgName = SvgNames.Unhide;
			MnuUnhideCurrent.Name = nameof(MnuUnhideCurrent);
			MnuUnhideCurrent.Text = UIResources.mnuUnhide;
			MnuUnhideCurrent.Command = new Command { Target = this, Handler = MnuUnhideCurrent_Click };

			// MnuActions gets only a name and text, with no icon and no Command, so choosing it
			// runs nothing from this method.
			MnuActions.Name = nameof(MnuActions);
			MnuActions.Text = UIResources.mnuActions;

			MnuClose.SvgName = SvgNames.Disconnect;
			MnuClose.Name = nameof(MnuClose);
			MnuClose.Text = UIResources.mnuClose;
			MnuClose.Command = new Command { Target = this, Handler = MnuClose_Click };

			MnuCloseAll.SvgName = SvgNames.Disconnect;
			MnuCloseAll.Name = nameof(MnuCloseAll);
			MnuCloseAll.Text = UIResources.mnuDisconnectAll;
			MnuCloseAll.Command = new Command { Target = this, Handler = MnuCloseAll_Click };

			MnuReconnect.SvgName = SvgNames.Reconnect;
			MnuReconnect.Name = nameof(MnuReconnect);
			MnuReconnect.Text = UIResources.mnuReconnect;
			MnuReconnect.Command = new Command { Target = this, Handler = MnuReconnect_Click };

			// The listed order sets the submenu layout: external and embedded opening, then
			// display modes, then credential options and shared folders, then alternate host and
			// template, then VPN. The single SepOpenSub instance is listed four times to mark the
			// group boundaries.
			MnuOpen.DropDownItems.AddRange(new [] {
				MnuOpenExternalConnection,
				MnuOpenEmbeddedConnection,
				SepOpenSub,
				MnuOpenFullScreenConnection,
				MnuOpenConsoleConnection,
				MnuOpenNoConsoleConnection,
				SepOpenSub,
				MnuOpenFromCredentialEntry,
				MnuOpenNoCredentialLogon,
				MnuOpenConsoleNoCredentialLogon,
				MnuOpenShareFolders,
				SepOpenSub,
				MnuOpenPromptAlternateHost,
				MnuOpenFromTemplate,
				SepOpenSub,
				MnuVPN
			});
			// Most items placed in the submenu above are configured further down in this method.
			// Because the array holds references to the same item objects, those later settings
			// still show in the submenu.
			MnuOpen.Name = nameof(MnuOpen);
			MnuOpen.Text = UIResources.mnuCustomOpen;
			// The submenu parent is bound to emptySelector rather than to one of the open
			// handlers.
			MnuOpen.Command = new Command { Handler = emptySelector, Target = this };

			// MnuLogOff and MnuLogOffAll share the log-off icon but use separate handlers,
			// MnuLogOffOn_Click and MnuLogOffAllOn_Click.
			MnuLogOff.SvgName = SvgNames.LogOff;
			MnuLogOff.Name = nameof(MnuLogOff);
			MnuLogOff.Text = UIResources.mnuLogOff;
			MnuLogOff.Command = new Command { Target = this, Handler = MnuLogOffOn_Click };
			
			MnuLogOffAll.SvgName = SvgNames.LogOff;
			MnuLogOffAll.Name = nameof(MnuLogOffAll);
			MnuLogOffAll.Text = UIResources.mnuLogOffAll;
			MnuLogOffAll.Command = new Command { Handler = MnuLogOffAllOn_Click, Target = this };
			
			MnuUpdateDocument.SvgName = SvgNames.UpdateDocument;
			MnuUpdateDocument.Name = nameof(MnuUpdateDocument);
			MnuUpdateDocument.Text = UIResources.mnuUpdateDocument;
			MnuUpdateDocument.Command = new Command { Handler = MnuUpdateDocument_Click, Target = this };

			// MnuOpenConsoleConnection and MnuOpenNoConsoleConnection share the Console icon. Only
			// their text and handlers tell them apart.
			MnuOpenConsoleConnection.SvgName = SvgNames.Console;
			MnuOpenConsoleConnection.Name = nameof(MnuOpenConsoleConnection);
			MnuOpenConsoleConnection.Text = UIResources.mnuOpenConsoleConnection;
			MnuOpenConsoleConnection.Command = new Command { Target = this, Handler = MnuOpenConsoleConnection_Click };

			MnuOpenNoConsoleConnection.SvgName = SvgNames.Console;
			MnuOpenNoConsoleConnection.Name = nameof(MnuOpenNoConsoleConnection);
			MnuOpenNoConsoleConnection.Text = UIResources.mnuOpenNoConsoleConnection;
			MnuOpenNoConsoleConnection.Command = new Command { Target = this, Handler = MnuOpenNoConsoleConnection_Click };

			MnuOpenFullScreenConnection.SvgName = SvgNames.Fullscreen;
			MnuOpenFullScreenConnection.Name = nameof(MnuOpenFullScreenConnection);
			MnuOpenFullScreenConnection.Text = UIResources.mnuOpenFullScreenConnection;
			MnuOpenFullScreenConnection.Command = new Command { Target = this, Handler = MnuOpenFullScreenConnection_Click };

			MnuOpenNoCredentialLogon.SvgName = SvgNames.NoCredential;
			MnuOpenNoCredentialLogon.Name = nameof(MnuOpenNoCredentialLogon);
			MnuOpenNoCredentialLogon.Text = UIResources.mnuOpenNoCredentialLogon;
			MnuOpenNoCredentialLogon.Command = new Command { Target = this, Handler = MnuOpenNoCredentialLogon_Click };

			MnuOpenConsoleNoCredentialLogon.SvgName = SvgNames.ConsoleNoCredential;
			MnuOpenConsoleNoCredentialLogon.Name = nameof(MnuOpenConsoleNoCredentialLogon);
			MnuOpenConsoleNoCredentialLogon.Text = UIResources.mnuOpenConsoleNoCredentialLogon;
			MnuOpenConsoleNoCredentialLogon.Command = new Command { Target = this, Handler = MnuOpenConsoleNoCredentialLogon_Click };

			MnuOpenPromptAlternateHost.SvgName = SvgNames.OpenHost;
			MnuOpenPromptAlternateHost.Name = nameof(MnuOpenPromptAlternateHost);
			MnuOpenPromptAlternateHost.Text = UIResources.mnuOpenPromptAlternateHost;
			MnuOpenPromptAlternateHost.Command = new Command { Target = this, Handler = MnuOpenPromptAlternateHost_Click };

			MnuOpenFromTemplate.SvgName = SvgNames.Template;
			MnuOpenFromTemplate.Name = nameof(MnuOpenFromTemplate);
			MnuOpenFromTemplate.Text = UIResources.mnuOpenFromTemplate;
			// The handler bound here is MnuOpenAsTemplate_Click; no handler in this method is
			// named after the item itself.
			MnuOpenFromTemplate.Command = new Command { Target = this, Handler = MnuOpenAsTemplate_Click };

			MnuOpenFromCredentialEntry.SvgName = SvgNames.Credentials;
			MnuOpenFromCredentialEntry.Name = nameof(MnuOpenFromCredentialEntry);
			MnuOpenFromCredentialEntry.Text = UIResources.mnuOpenFromCredentialEntry;
			MnuOpenFromCredentialEntry.Command = new Command { Target = this, Handler = MnuOpenFromCredentialEntry_Click };

			MnuOpenEmbeddedConnection.SvgName = SvgNames.Embedded;
			MnuOpenEmbeddedConnection.Name = nameof(MnuOpenEmbeddedConnection);
			MnuOpenEmbeddedConnection.Text = UIResources.mnuOpenEmbeddedConnection;
			MnuOpenEmbeddedConnection.Command = new Command { Target = this, Handler = MnuOpenEmbeddedConnection_Click };

			MnuOpenExternalConnection.SvgName = SvgNames.External;
			MnuOpenExternalConnection.Name = nameof(MnuOpenExternalConnection);
			MnuOpenExternalConnection.Text = UIResources.mnuOpenExternalConnection;
			MnuOpenExternalConnection.Command = new Command { Target = this, Handler = MnuOpenExternalConnection_Click };

			MnuOpenShareFolders.SvgName = SvgNames.Share;
			MnuOpenShareFolders.Name = nameof(MnuOpenShareFolders);
			MnuOpenShareFolders.Text = UIResources.mnuOpenShareFolders;
			MnuOpenShareFolders.Command = new Command { Target = this, Handler = MnuOpenShareFolders_Click };
		}

		/// <summary>
		/// Builds the status submenu. Its fixed head is the edit item followed by a separator, and
		/// one entry per status descriptor comes after it.
		/// </summary>
		private void InitStatusMenus()
		{
			MnuStatus.SvgName = SvgNames.Status;
			MnuStatus.Text = UIResources.mnuStatus;
			MnuStatus.Name = nameof(MnuStatus);

			MnuStatusEdit.SvgName = SvgNames.StatusEdit;
			MnuStatusEdit.Text = UIResources.mnuEdit;
			MnuStatusEdit.Name = nameof(MnuStatusEdit);
			// The edit entry has its own handler, mnuStatusEdit_Click, separate from the handler
			// that the status entries below share.
			MnuStatusEdit.Command = new Command { Target = this, Handler = mnuStatusEdit_Click };

			// Starting the list with the edit item and SepStatus keeps those two above every
			// status entry.
			var items = new List<IToolStripMenuItem> {
				MnuStatusEdit,
				SepStatus
			};

			// Entries follow the order in which ConnectionStatusManager.ConnectionStatusDecriptors
			// enumerates its descriptors. With three descriptors the submenu holds five entries:
			// edit, separator and three statuses. With none it holds only edit and the separator.
			foreach (ConnectionStatusDescriptor statusDescriptor in ConnectionStatusManager.ConnectionStatusDecriptors)
			{
				// Each status entry is a new ToolStripMenuItem titled with the descriptor's Name,
				// unlike the reused item fields configured in InitOpenMenus.
				IToolStripMenuItem itemStatus = new ToolStripMenuItem(statusDescriptor.Name);
				itemStatus.Image = statusDescriptor.SmallImage;
				// All status entries share mnuStatus_Click. They differ only in text, image and
				// the descriptor stored in Tag.
				itemStatus.Command = new Command { Target = this, Handler = mnuStatus_Click };
				// Tag holds the whole descriptor object rather than just its name.
				itemStatus.Tag = statusDescriptor;
				items.Add(itemStatus);
			}

			// The items are collected first and then added in a single AddRange, so the edit item,
			// separator and statuses keep the order built above.
			MnuStatus.DropDownItems.AddRange(items.ToArray());
		}

		#endregion
	}
}
